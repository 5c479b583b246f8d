/*
 * Builds the v1 request that asks the STM server for the ignore mode status. It uses the same
 * command code as IgnoreModeStopRequestV1 and SwitchUserSettingsToDefaultRequestV1, and the
 * payloads tell them apart.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using Author;
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    internal sealed class IgnoreModeStatusRequestV1 : AbstractRequestV1<IgnoreModeStatusResponseV1, IgnoreModeStartStatus>
    {
        public IgnoreModeStatusRequestV1() : base(Author.GlobalConf.SERVER_CODE_TYPE.SCT_STM_SERVER, Author.GlobalConf.COMMAND_CODE_TYPE.CT_COM_TO_NRF_SET_IGNORE_PHONE_MODE)
        {

        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // BitConverter gives the two bytes in host byte order. The trailing RequireStatus byte
            // (0) is the only payload difference from the stop request.
            var magic = BitConverter.GetBytes((ushort)4451);
            commandByteArrayBuilder.AddRawBytes(magic)
                                   .AddSingleRawByte((byte)IgnoreModeStartInput.RequireStatus);
        }
    }

}
