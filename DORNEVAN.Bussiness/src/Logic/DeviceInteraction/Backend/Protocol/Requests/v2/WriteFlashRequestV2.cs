/*
 * Writes one chunk of data to STM memory with the boot-group memory command: an op byte, the start
 * address and the inclusive end address, then the raw bytes.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class WriteFlashRequestV2 : AbstractRunCommandRequestV2<WriteFlashResponseV2, ushort, CMD_BOOT_ID>
{
    public uint Address { get; }
    public byte DeclaredDataLength { get; }
    public byte[] Data { get; }

    public WriteFlashRequestV2(uint address, byte declaredDataLength, byte[] data) 
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_BOOT, CMD_BOOT_ID.CMD_BOOT_ID_MEM_RW)
    {
        Address = address;
        DeclaredDataLength = declaredDataLength;
        Data = data;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The end address is inclusive and comes from the declared length, not from Data.Length:
        // address 0x1000 with length 16 gives 0x100F.
        var realDataEndAddress = Address + DeclaredDataLength - 1;
        commandByteArrayBuilder
            .AddByte(FLASH_CMD_TYPE.MEM_OP_WRITE)
            .AddUInt(Address)
            .AddUInt(realDataEndAddress)
            .AddRawBytes(Data);
    }
}
