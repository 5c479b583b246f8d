/*
 * Builds the v1 request that sets the protocol version on the nRF client. Either constructor
 * stores a NumericVersion, and AddData writes the major part and then the minor part.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using IglaLib;
using System;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class SetProtocolVersionRequestV1 : AbstractRequestV1<SetProtocolVersionResponseV1, NumericVersion>
    {
        public NumericVersion Version { get; }

        public SetProtocolVersionRequestV1(ushort major, ushort minor) : base(SERVER_CODE_TYPE.SCT_NRF_CLIENT, COMMAND_CODE_TYPE.CT_COM_TO_STM_SET_PROTOCOL_VERSION)
        {
            Version = new NumericVersion(major, minor);
        }

        public SetProtocolVersionRequestV1(NumericVersion version) : base(SERVER_CODE_TYPE.SCT_NRF_CLIENT, COMMAND_CODE_TYPE.CT_COM_TO_STM_SET_PROTOCOL_VERSION)
        {
            Version = version;
        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            // The byte width and order depend on HexLib.BinUtils.toByteArray. The major bytes
            // always come before the minor bytes.
            byte[] _major = HexLib.BinUtils.toByteArray(Version.MajorVersion);
            byte[] _minor = HexLib.BinUtils.toByteArray(Version.MinorVersion);

            commandByteArrayBuilder.AddRawBytes(_major)
                                   .AddRawBytes(_minor);
        }
    }
}
