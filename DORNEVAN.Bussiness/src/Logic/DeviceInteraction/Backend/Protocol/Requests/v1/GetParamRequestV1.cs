/*
 * Reads one parameter from a caller-chosen node with the get-param command and returns a
 * GetSetParamResult; the payload is the parameter id plus an optional zero byte.
 */
using System;
using Author.GlobalConf;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses.v1;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Requests.v1;

public sealed class GetParamRequestV1
    : AbstractRequestV1<GetParamResponseV1, GetSetParamResult>
{
    public PARAM_ID_TYPE ParamId { get; }
    public bool UsesNRF72Workaround { get; }

    public GetParamRequestV1(SERVER_CODE_TYPE node, PARAM_ID_TYPE paramId, bool useNrf72Workaround) 
        : base(node, COMMAND_CODE_TYPE.COMMAND_GET_PARAM)
    {
        ParamId = paramId;
        UsesNRF72Workaround = useNrf72Workaround;
    }

    protected override void AddData(ICommandByteArrayBuilder commandByteArrayBuilder)
    {
        // The cast through short and then ushort keeps the id's low 16 bits, which are written as
        // two bytes in host order.
        var paramIdBytes = BitConverter.GetBytes((ushort)(short)ParamId);
        commandByteArrayBuilder.AddRawBytes(paramIdBytes);
        // With the workaround on, the payload is three bytes, the id and then 0; with it off, it
        // is two.
        if (UsesNRF72Workaround) commandByteArrayBuilder.AddSingleRawByte(0);
    }
}
