/*
 * Immutable response holding only the boolean result of a user settings reset.
 */
namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public class ResetUserSettingsResponse
    {
        public bool Result { get; }
        public ResetUserSettingsResponse(bool result)
        {
            Result = result;
        }
    }
}
