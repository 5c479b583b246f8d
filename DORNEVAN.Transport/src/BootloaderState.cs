namespace DORNEVAN.Transport;

public enum BootloaderState
{
    /// <summary>
    /// Zero is the default value, so an uninitialised state reads as an unknown device.
    /// </summary>
    BootloaderUnknownDevice = 0,
    BootloaderWithDevice = 0x01,
    Application = 0x02,
    // Names DORNEVAN.Bussiness uses: a DFU-advertising device whose type is known, and one whose type is not.
    Bootloader = BootloaderWithDevice,
    Preupdate = BootloaderUnknownDevice,
}
