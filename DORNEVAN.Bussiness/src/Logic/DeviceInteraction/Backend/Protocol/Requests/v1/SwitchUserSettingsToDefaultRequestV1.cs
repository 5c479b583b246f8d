/*
 * Builds the v1 request that resets user settings to defaults on a server chosen by the caller. It
 * uses the ignore mode command code with a different leading two-byte value and RequireSwitch (1).
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Details;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using Author;
using System;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class SwitchUserSettingsToDefaultRequestV1 : AbstractRequestV1<SwitchUserSettingsToDefaultResponseV1, bool>
    {
        private const byte RequireSwitch = 1;

        public SwitchUserSettingsToDefaultRequestV1(SERVER_CODE_TYPE server) : base(server, COMMAND_CODE_TYPE.CT_COM_TO_NRF_SET_IGNORE_PHONE_MODE)
        {

        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // This leading value (4451 in the ignore mode requests) is what sets this payload
            // apart from theirs under the shared command code.
            var magic = BitConverter.GetBytes((ushort)4453);
            commandByteArrayBuilder.AddRawBytes(magic)
                                   .AddSingleRawByte(RequireSwitch);
        }
    }
}
