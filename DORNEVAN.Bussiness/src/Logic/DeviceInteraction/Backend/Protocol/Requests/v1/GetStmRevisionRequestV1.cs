/*
 * Asks the STM node for its firmware version with the same command and FW_VERSION_ACTIVE payload
 * as the NRF version request, but parses the reply as an STMFirmwareDateVersion rather than a
 * numeric version.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public class GetStmRevisionRequestV1 : AbstractRequestV1<GetStmRevisionV1, STMFirmwareDateVersion>
{
    public GetStmRevisionRequestV1() : base(SERVER_CODE_TYPE.SERVER_STM, COMMAND_CODE_TYPE.COMMAND_UPLOAD_VERSION)
    {
        // do nothing
    }
    
    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        commandByteArrayBuilder.AddFwVersionType(FW_VERSION_TYPE.FW_VERSION_ACTIVE);
    }
}
