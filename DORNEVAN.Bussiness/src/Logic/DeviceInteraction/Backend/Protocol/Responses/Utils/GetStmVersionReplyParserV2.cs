/*
 * Parses a protocol v2 firmware-version reply for the FOTA_VER_TYPE_STM target. The inherited
 * Parse checks and strips the frame header, and ParseExact reads the payload from offset 0 with
 * STMFirmwareDateVersion.FromHexData and wraps it with Target.
 */
using System;
using System.Buffers.Binary;
using System.Linq;
using DORNEVAN.Common.Extensions;
using DORNEVAN.Common.Text;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils
{
    internal class GetStmVersionReplyParserV2 : GetVersionReplyParserV2Base<IglaLib.STMFirmwareDateVersion>
    {
        public GetStmVersionReplyParserV2(ReadOnlyMemory<Byte> data)
            : base(Author.GlobalConf.FW_VERSION_TYPE.FOTA_VER_TYPE_STM, data) { }

        protected override ProtocolResult<GetVersionResult<IglaLib.STMFirmwareDateVersion>> ParseExact(ReadOnlySpan<Byte> userData)
        {
            var version = IglaLib.STMFirmwareDateVersion.FromHexData(userData.ToArray(), 0);
            var result = new GetVersionResult<IglaLib.STMFirmwareDateVersion>(this.Target, version);
            return ProtocolResult<GetVersionResult<IglaLib.STMFirmwareDateVersion>>.ValidResult(ProtocolVersion.v2, result);
        }

        /// <summary>
        /// Extra length handed to the base length check and its error text, one less than the NRF
        /// parser's 4.
        /// </summary>
        protected override Int32 AdditionalHeaderLength => 3;
    }
}
