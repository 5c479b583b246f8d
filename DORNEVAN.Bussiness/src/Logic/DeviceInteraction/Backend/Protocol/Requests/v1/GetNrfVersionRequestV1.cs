/*
 * Asks the NRF node for its firmware version, and the reply is parsed into a
 * FirmwareNumericVersion.
 */
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public class GetNrfVersionRequestV1 : AbstractRequestV1<GetNrfVersionResponseV1, FirmwareNumericVersion>
{
    public GetNrfVersionRequestV1() : base(SERVER_CODE_TYPE.SERVER_NRF, COMMAND_CODE_TYPE.COMMAND_UPLOAD_VERSION)
    {
        // do nothing
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // FW_VERSION_ACTIVE is the only payload field, so the query names that version type.
        commandByteArrayBuilder.AddFwVersionType(FW_VERSION_TYPE.FW_VERSION_ACTIVE);
    }
}
