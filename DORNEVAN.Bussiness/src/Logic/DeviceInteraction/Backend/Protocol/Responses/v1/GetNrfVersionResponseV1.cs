/*
 * Hands the reply bytes to a new GetVersionReplyParserV1 on each call and returns its parse result
 * unchanged as the numeric firmware version.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public sealed class GetNrfVersionResponseV1 : IProtocolResponse<FirmwareNumericVersion>
    {
        public ProtocolResult<FirmwareNumericVersion> FromByteArray(byte[] data)
        {
            return new GetVersionReplyParserV1(data).Parse();
        }
    }
}
