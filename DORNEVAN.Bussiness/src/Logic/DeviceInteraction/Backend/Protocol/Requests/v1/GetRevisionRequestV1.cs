/*
 * Payload-free get-param request whose node comes from GetVersionDestinationSelector, which maps
 * the firmware version type to a server code; the reply is a version result holding a DateTime.
 */
using Author.GlobalConf;
using System;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetRevisionRequestV1 :
    AbstractRequestV1<GetRevisionResponseV1, GetVersionResult<DateTime>>
{
    public GetRevisionRequestV1(FW_VERSION_TYPE target)
        : base(GetVersionDestinationSelector.ServerCodeTypeByTarget(target), COMMAND_CODE_TYPE.COMMAND_GET_PARAM)
    {
        // do nothing
    }
}
