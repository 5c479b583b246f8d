/*
 * Generic V2 parameter read from any node. The parameter id is passed as the command id, and the
 * group is left at its default value.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class GetParamRequestV2 
    : AbstractRequestV2<GetParamResponseV2, GetSetParamResult, PARAM_ID_TYPE>
{
    public GetParamRequestV2(SERVER_CODE_TYPE dest, PARAM_ID_TYPE id) : base(dest, COMMAND_CODE_TYPE.COMMAND_GET_PARAM_V2, default(CMD_GROUP_ID), id)
    {
        // do nothing
    }

    /// <summary>
    /// Sealed, so derived requests cannot append a payload.
    /// </summary>
    protected sealed override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // do nothing
    }
}
