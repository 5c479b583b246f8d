/*
 * Builds the v1 request that makes the STM server jump to its bootloader for a firmware update.
 * The payload is the new revision byte, then the new version as raw data.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using IglaLib;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class JumpToBootloaderRequestV1 : AbstractRequestV1<JumpToBootloaderResponseV1, bool>
    {
        public byte NewFirmwareRevison { get; }
        public STMFirmwareDateVersion NewFirmwareVersion { get; }
        public JumpToBootloaderRequestV1(byte newFirmwareRevison, STMFirmwareDateVersion newFirmwareVersion) : base(SERVER_CODE_TYPE.SCT_STM_SERVER, COMMAND_CODE_TYPE.CT_COM_TO_NRF_FW_DFU_JUMP)
        {
            NewFirmwareRevison = newFirmwareRevison;
            NewFirmwareVersion = newFirmwareVersion;
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // The bytes from ToRawData go after the single revision byte, so the device reads the
            // revision first.
            var versionAsBytes = NewFirmwareVersion.ToRawData(lengthInBytes: true);
            commandByteArrayBuilder.AddSingleRawByte(NewFirmwareRevison)
                                   .AddRawBytes(versionAsBytes);
        }
    }
}
