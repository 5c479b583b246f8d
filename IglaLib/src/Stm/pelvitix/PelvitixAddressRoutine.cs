namespace IglaLib.stm.pelvitix
{
    /// <summary>
    /// Fixed flash addresses; the Pelvitix Mini settings begin 8 bytes after its PIN.
    /// </summary>
    public static class PelvitixAddressRoutine
    {
        public static uint PelvitixMiniPinAddress = 0x08000200;
        public static uint PelvitixMiniSettingsAddress = 0x08000208;

        public static uint Pelvitix2PinAddress = 0x0800E000;
        public static uint Pelvitix2SettingsAddress = 0x0800E100;

        public static uint Pelvitix2FirmwareInfoAddress = 0x08004400;
    }
}
