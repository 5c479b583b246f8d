/*
 * Builds the v1 firmware update request that writes a CRC over an address range on the STM server.
 * The payload is the start address, end address and CRC, each converted by BinUtils.toByteArray,
 * in that order.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using HexLib;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class WriteCRCRequestV1 : AbstractRequestV1<WriteCRCResponseV1, CRCResult>
    {
        public uint StartAddress { get; }
        public uint EndAddress { get; }
        public ushort CRC { get; }
        public WriteCRCRequestV1(uint startAddress, uint endAddress, ushort crc) : base(SERVER_CODE_TYPE.SCT_STM_SERVER, COMMAND_CODE_TYPE.CT_COM_TO_NRF_FW_DFU_CRC_WRITE)
        {
            StartAddress = startAddress;
            EndAddress = endAddress;
            CRC = crc;
        }
        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            byte[] _startAddress = BinUtils.toByteArray(StartAddress);
            byte[] _endddress = BinUtils.toByteArray(EndAddress);
            byte[] _crc = BinUtils.toByteArray(CRC);

            // The device reads these fields by position, so the order of start, end and CRC must
            // stay as it is.
            commandByteArrayBuilder.AddRawBytes(_startAddress)
                                   .AddRawBytes(_endddress)
                                   .AddRawBytes(_crc);
        }
    }
}
