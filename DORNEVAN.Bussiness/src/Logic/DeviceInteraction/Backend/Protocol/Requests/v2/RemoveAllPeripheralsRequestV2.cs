/*
 * Removes all peripherals of one kind from the NRF node. A shared no-data base in the basic group
 * has two sealed variants, and each supplies either the tag-removal or the phone-removal command
 * id along with its own response type.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class RemoveAllPeripheralsRequestV2<TResponse> 
    : RunCommandRequestV2NoData<TResponse, EmptyResult, CMD_NRF_ID>
    where TResponse : RemoveAllPeripheralsResponseV2
{
    /// <summary>
    /// Protected, so only the variants choose the command id.
    /// </summary>
    protected RemoveAllPeripheralsRequestV2(CMD_NRF_ID id) 
        : base(SERVER_CODE_TYPE.SERVER_NRF, CMD_GROUP_ID.CMD_GROUP_BASIC, id)
    {
        // do nothing
    }
}

public sealed class RemoveAllTagsRequestV2 : RemoveAllPeripheralsRequestV2<RemoveAllTagsResponseV2>
{
    public RemoveAllTagsRequestV2() : base(CMD_NRF_ID.CMD_NRF_ID_TAGS_REMOVE)
    {
        // do nothing
    }
}

public sealed class RemoveAllPhonesRequestV2 : RemoveAllPeripheralsRequestV2<RemoveAllPhonesResponseV2>
{
    public RemoveAllPhonesRequestV2() : base(CMD_NRF_ID.CMD_NRF_ID_PHONES_REMOVE)
    {
        // do nothing
    }
}
