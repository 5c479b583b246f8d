/*
 * Parses a protocol v2 firmware-version reply for the FOTA_VER_TYPE_NODIC target. The base class
 * validates the frame and strips its header. ParseExact then turns the remaining payload into a
 * FirmwareNumericVersion paired with Target.
 */
using DORNEVAN.Common.Extensions;
using IglaLib;
using System;
using System.Buffers.Binary;
using System.Linq;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils
{
    internal class GetNrfVersionReplyParserV2 : GetVersionReplyParserV2Base<FirmwareNumericVersion>
    {
        public GetNrfVersionReplyParserV2(ReadOnlyMemory<Byte> data)
            : base(Author.GlobalConf.FW_VERSION_TYPE.FOTA_VER_TYPE_NODIC, data) { }

        protected override ProtocolResult<GetVersionResult<FirmwareNumericVersion>> ParseExact(ReadOnlySpan<Byte> userData)
        {
            var version = FirmwareNumericVersion.FromData(userData.ToArray(), 0);
            var result = new GetVersionResult<FirmwareNumericVersion>(this.Target, version);
            return ProtocolResult<GetVersionResult<FirmwareNumericVersion>>.ValidResult(ProtocolVersion.v2, result);
        }

        /// <summary>
        /// The base Parse passes this to the IglaX length check and its error text; the STM parser
        /// uses 3.
        /// </summary>
        protected override Int32 AdditionalHeaderLength => 4;
    }
}
