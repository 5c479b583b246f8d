/*
 * Passes the reply bytes to a new GetRevisionReplyParserV1 on each call and returns its parsed STM
 * firmware date version as it is.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.Utils;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1
{
    public class GetStmRevisionV1 : IProtocolResponse<STMFirmwareDateVersion>
    {
        public ProtocolResult<STMFirmwareDateVersion> FromByteArray(byte[] data)
        {
            return new GetRevisionReplyParserV1(data).Parse();
        }
    }
}
