/*
 * Builds the v1 request that erases all tags on the nRF client. Its payload is a single zero byte.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class RemoveAllTagsRequestV1 : AbstractRequestV1<RemoveAllTagsResponseV1, bool>
    {
        public RemoveAllTagsRequestV1() : base(SERVER_CODE_TYPE.SCT_NRF_CLIENT, COMMAND_CODE_TYPE.CT_COM_TO_NRF_ERASE_ALL_TAGS)
        {

        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            commandByteArrayBuilder.AddSingleRawByte(0);
        }
    }
}
