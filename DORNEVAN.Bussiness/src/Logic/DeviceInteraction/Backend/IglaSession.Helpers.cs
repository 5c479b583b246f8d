using System.Text;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal partial class IglaSession
{
    /// <summary>
    /// The manufactory info read from the BLE service: UTF-8 text, NUL padding removed.
    /// </summary>
    private static Result<string> GetManufactoryInfoFromBleUtf8Data(ReadOnlySpan<byte> data)
    {
        var text = Encoding.UTF8.GetString(data).TrimEnd('\0');
        return string.IsNullOrEmpty(text) ? new InvalidOperationException("Empty manufactory info from BLE service") : text;
    }
}
