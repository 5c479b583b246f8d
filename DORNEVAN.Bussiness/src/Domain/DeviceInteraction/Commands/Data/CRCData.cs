namespace DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

public readonly record struct CRCData<TCRC>
    (uint StartAddress, uint EndAddress, TCRC CRC);

public readonly struct EraseFlashData
{
    public readonly uint StartAddress;
    public readonly uint EndAddress;

    public int Size => (int)(this.EndAddress - this.StartAddress + 1);

    public EraseFlashData(uint startAddress, uint endAddress)
    {
        this.StartAddress = startAddress;
        this.EndAddress = endAddress;
    }

    /// <summary>
    /// EndAddress is the last byte, inclusive. For example, start 0x100 with length 16 gives
    /// EndAddress 0x10F, so Size is 16.
    /// </summary>
    public EraseFlashData(uint startAddress, int length)
    {
        this.StartAddress = startAddress;
        this.EndAddress = startAddress + (uint)length - 1;
    }
}
