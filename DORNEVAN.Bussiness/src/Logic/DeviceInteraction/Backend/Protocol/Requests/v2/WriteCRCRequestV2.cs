/*
 * Asks the STM boot-group memory command to check a CRC over an address range. It shares the
 * memory read-write id and the response type with the flash write request.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class WriteCRCRequestV2 : AbstractRunCommandRequestV2<WriteFlashResponseV2, ushort, CMD_BOOT_ID>
{
    public uint StartAddress { get; }
    public uint EndAddress { get; }
    public ushort CRC { get; }

    public WriteCRCRequestV2(uint startAddress, uint endAddress, ushort crc) 
        : base(SERVER_CODE_TYPE.SERVER_STM, CMD_GROUP_ID.CMD_GROUP_BOOT, CMD_BOOT_ID.CMD_BOOT_ID_MEM_RW)
    {
        StartAddress = startAddress;
        EndAddress = endAddress;
        CRC = crc;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The fields go in this order: op code, start address, end address, then the CRC.
        commandByteArrayBuilder
            .AddByte(FLASH_CMD_TYPE.MEM_OP_EVAL_CRC)
            .AddUInt(StartAddress)
            .AddUInt(EndAddress)
            .AddUShort(CRC);
    }
}
