namespace DORNEVAN.Bussiness.Domain.AtlasGsm
{
    /// <summary>
    /// The remote key-calculation service (section "gsmatlassettings"): its address, ending with /,
    /// and the software group whose API key the requests carry.
    /// </summary>
    public class GsmAtlasSettings
    {
        public Uri? BaseAddress { get; set; }

        public ServiceApiKeyOrigin Origin { get; set; }
    }
}
