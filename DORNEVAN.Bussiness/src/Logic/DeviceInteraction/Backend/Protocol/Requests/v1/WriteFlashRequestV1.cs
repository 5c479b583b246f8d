/*
 * Builds the v1 firmware update request that writes a block of flash on the STM server. The
 * payload is the address bytes, a one-byte declared length and the data.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using HexLib;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class WriteFlashRequestV1 : AbstractRequestV1<WriteFlashResponseV1, ushort>
    {
        public uint Address { get; }
        public byte DeclaredDataLength { get; }
        public byte[] Data { get; }
        public WriteFlashRequestV1(uint address, byte declaredDataLength, byte[] data) : base(SERVER_CODE_TYPE.SCT_STM_SERVER, COMMAND_CODE_TYPE.CT_COM_TO_NRF_FW_DFU_FLASH_WRITE)
        {
            Address = address;
            DeclaredDataLength = declaredDataLength;
            Data = data;
        }
        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            byte[] _address = BinUtils.toByteArray(Address);
            commandByteArrayBuilder.AddRawBytes(_address)
                                   .AddSingleRawByte(DeclaredDataLength)
                                   .AddRawBytes(Data);
        }
    }
}
