/*
 * Writes a parameter on a caller-chosen node, with the caller's bytes as the value; the reply is a
 * GetSetParamResult.
 */
using System.Linq;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v2;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v2;

public class SetParamRequestV2 
    : AbstractSetParamRequestV2<SetParamResponseV2, GetSetParamResult>
{
    private readonly byte[] input;

    public SetParamRequestV2(SERVER_CODE_TYPE server, PARAM_ID_TYPE paramId, byte[] input)
        : base(server, paramId)
    {
        this.input = input;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // A null or empty array adds nothing, so the request carries only what the set-param base
        // writes.
        if (input is not null && input.Any())
        {
            commandByteArrayBuilder.AddRawBytes(input);
        }
    }
}
