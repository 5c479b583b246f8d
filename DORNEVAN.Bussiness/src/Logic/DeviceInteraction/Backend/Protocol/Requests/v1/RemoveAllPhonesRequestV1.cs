/*
 * Builds the v1 request that erases all phones on the nRF client. Its payload is a single zero
 * byte.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using static Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1
{
    public sealed class RemoveAllPhonesRequestV1 : AbstractRequestV1<RemoveAllPhonesResponseV1, bool>
    {
        public RemoveAllPhonesRequestV1() : base(SERVER_CODE_TYPE.SCT_NRF_CLIENT, COMMAND_CODE_TYPE.CT_COM_TO_NRF_ERASE_ALL_PHONES)
        {

        }

        protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
        {
            commandByteArrayBuilder.AddSingleRawByte(0);
        }
    }
}
