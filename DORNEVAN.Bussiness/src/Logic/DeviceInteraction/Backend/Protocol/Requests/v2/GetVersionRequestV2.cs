/*
 * V2 firmware version query that reads PARAM_ID_FW_VERSION from the node
 * GetVersionDestinationSelector chooses for the given version type, and returns a
 * FirmwareNumericVersion.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.Utils;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public sealed class GetVersionRequestV2 : 
    AbstractGetParamRequestV2NoData<GetVersionResponseV2, FirmwareNumericVersion>
{
    public GetVersionRequestV2(FW_VERSION_TYPE version) 
        : base(GetVersionDestinationSelector.ServerCodeTypeByTarget(version), PARAM_ID_TYPE.PARAM_ID_FW_VERSION)
    {
    }
}
