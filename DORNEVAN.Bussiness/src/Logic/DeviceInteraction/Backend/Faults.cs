namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
/// Limits of the IglaX (UIMP 2.0, version 2 and later) file writes.
/// </summary>
internal static class Faults
{
    /// <summary>The most file data one write carries (the largest packet the StmX flashing makes).</summary>
    public const int MaxBinSize = 1024;
}
