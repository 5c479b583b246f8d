/*
 * Query that writes raw bytes to one parameter of a protocol node; its reply is the same
 * ProtocolGetSetParamResponse a get returns. The data array is stored by reference, not copied.
 */
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public sealed class ProtocolSetParamRequest : IQuery<Result<ProtocolGetSetParamResponse>>
{
    public DEST_CODE Node { get; }
    public PARAM_ID ParamId { get; }
    public byte[] Data { get; }

    public ProtocolSetParamRequest(DEST_CODE node, PARAM_ID paramId, byte[] data)
    {
        Node = node;
        ParamId = paramId;
        Data = data;
    }
}
