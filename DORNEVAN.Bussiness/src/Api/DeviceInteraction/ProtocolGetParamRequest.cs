/*
 * Query for one parameter of a protocol node, named by destination code and parameter id, answered
 * with ProtocolGetSetParamResponse. That response type is shared with the set request: its
 * internal constructors build it from either a setting write reply or a setting read reply,
 * copying the type, access right and data across unchanged.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction;

public class ProtocolGetParamRequest : IQuery<Result<ProtocolGetSetParamResponse>>
{
    public DEST_CODE Node { get; }
    public PARAM_ID ParamId { get; }

    public ProtocolGetParamRequest(DEST_CODE node, PARAM_ID paramId)
    {
        Node = node;
        ParamId = paramId;
    }
}

public sealed class ProtocolGetSetParamResponse
{
    public PARAM_DATA ParamType { get; }
    public ACCESS AccessRight { get; }
    public byte[] ParamData { get; }

    /// <summary>
    /// An empty reply means no such parameter; access NONE means it is secured.
    /// </summary>
    public bool ParamSecuredOrNotExist => ParamData is not { Length: > 0 } || AccessRight == ACCESS.NONE;

    /// <summary>
    /// Built from a write reply; the data array is kept by reference.
    /// </summary>
    internal ProtocolGetSetParamResponse(SettingWriteResponse writeResponse)
    {
        ParamType = writeResponse.Type;
        AccessRight = writeResponse.Access;
        ParamData = writeResponse.Data;
    }

    /// <summary>
    /// Built from a read reply with the same one-to-one mapping, so a consumer cannot tell which
    /// reply produced it.
    /// </summary>
    internal ProtocolGetSetParamResponse(SettingReadResponse writeResponse)
    {
        ParamType = writeResponse.Type;
        AccessRight = writeResponse.Access;
        ParamData = writeResponse.Data;
    }
}
