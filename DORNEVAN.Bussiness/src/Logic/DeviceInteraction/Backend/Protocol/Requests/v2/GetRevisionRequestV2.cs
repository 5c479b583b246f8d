/*
 * V2 revision query that reads PARAM_ID_VERSION from the node GetVersionDestinationSelector picks
 * for the firmware version type, and returns the revision as a DateTime.
 */
using System;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class GetRevisionRequestV2 : AbstractGetParamRequestV2NoData<
    GetRevisionResponseV2, DateTime>
{
    public GetRevisionRequestV2(FW_VERSION_TYPE target) 
        : base(GetVersionDestinationSelector.ServerCodeTypeByTarget(target), PARAM_ID_TYPE.PARAM_ID_VERSION)
    {
        // do nothing
    }
}
