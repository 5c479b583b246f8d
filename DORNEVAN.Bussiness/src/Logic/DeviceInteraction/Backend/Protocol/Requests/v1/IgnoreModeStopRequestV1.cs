/*
 * Builds the v1 request that switches the ignore mode off on the STM server. It shares the command
 * code and leading two-byte value with the status request.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using Author;
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    internal sealed class IgnoreModeStopRequestV1 : AbstractRequestV1<IgnoreModeStopResponseV1, IgnoreModeStartStatus>
    {
        public IgnoreModeStopRequestV1() : base(Author.GlobalConf.SERVER_CODE_TYPE.SCT_STM_SERVER, Author.GlobalConf.COMMAND_CODE_TYPE.CT_COM_TO_NRF_SET_IGNORE_PHONE_MODE)
        {

        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // The final byte, RequireDeactivation (2), is what makes this a stop request rather
            // than a status request (0).
            var magic = BitConverter.GetBytes((ushort)4451);
            commandByteArrayBuilder.AddRawBytes(magic)
                                   .AddSingleRawByte((byte)IgnoreModeStartInput.RequireDeactivation);
        }
    }
}
