using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;

/// <summary>
/// Bytes 0 and 1 of every UIMP frame: sender, then receiver.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct UIMPTransport(SourcePart source, DestinationPart destination)
{
    public SourcePart Source = source;
    public DestinationPart Destination = destination;
}

/// <summary>
/// UIMP 1.0 header: transport, then the one-byte command code (TCommand must be a byte enum).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct UIMP10Header<TCommand>
{
    public UIMPTransport Transport;
    public TCommand Command;

    public UIMP10Header(SourcePart sender, DestinationPart receiver, TCommand command)
    {
        Transport = new UIMPTransport(sender, receiver);
        Command = command;
    }
}

/// <summary>
/// UIMP 2.0 header: transport, command code, group, then the 16-bit id little-endian (6 bytes).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct UIMP20Header<TId>(SourcePart source, DestinationPart destination, COMMAND_CODE command, CMD_GROUP_ID groupId, TId id)
{
    public static readonly int Size = Unsafe.SizeOf<UIMP20Header<TId>>();

    public UIMPTransport Transport = new(source, destination);
    public COMMAND_CODE Command = command;
    public CMD_GROUP_ID GroupId = groupId;
    public TId Id = id;
}

/// <summary>
/// A header followed directly by its payload.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct CompositeProtocolCommand<THeader, TPayload>(THeader header, TPayload content)
{
    public THeader Header = header;
    public TPayload Payload = content;
}

/// <summary>
/// UIMP 1.0 set-event request: event id big-endian, then the event value. The reply echoes the
/// event id, so <see cref="EventId"/> holds it in wire order for the prepass to compare.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SetEventV1<TValue>
{
    public UIMP10Header<COMMAND_CODE_UIMP> Header;
    public EVENT_ID EventId;
    public TValue Value;

    public SetEventV1(SourcePart source, DestinationPart destination, EVENT_ID eventId, TValue value)
    {
        Header = new UIMP10Header<COMMAND_CODE_UIMP>(source, destination, COMMAND_CODE_UIMP.CMD_CODE_SET_EVENT);
        EventId = BitConverter.IsLittleEndian ? (EVENT_ID)BinaryPrimitives.ReverseEndianness((short)eventId) : eventId;
        Value = value;
    }
}

/// <summary>
/// UIMP 1.0 set-parameter request header: the parameter id, then the value bytes follow it.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SetParamV1(SourcePart source, DestinationPart destination, PARAM_ID paramId)
{
    public UIMP10Header<COMMAND_CODE_UIMP> Header = new(source, destination, COMMAND_CODE_UIMP.CMD_CODE_SET_PARAM);
    public PARAM_ID ParamId = paramId;
}

/// <summary>
/// UIMP 2.0 get-parameter request (group PARAM); the reply carries access/type and the value.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct GetParamV2(SourcePart source, DestinationPart destination, PARAM_ID paramId)
{
    public UIMP20Header<PARAM_ID> Header = new(source, destination, COMMAND_CODE.CMD_CODE_GET_PARAM_REQ, CMD_GROUP_ID.CMD_GROUP_ID_PARAM, paramId);
}

/// <summary>
/// UIMP 2.0 set-parameter request header; the value bytes follow it (PrepareCommand.FromStructAndAdditionalData).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SetParamV2(SourcePart source, DestinationPart destination, PARAM_ID paramId)
{
    public UIMP20Header<PARAM_ID> Header = new(source, destination, COMMAND_CODE.CMD_CODE_SET_PARAM_REQ, CMD_GROUP_ID.CMD_GROUP_ID_PARAM, paramId);
}

/// <summary>
/// UIMP 2.0 set-parameter request with its value little-endian.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SetParamV2<TValue>(SourcePart source, DestinationPart destination, PARAM_ID paramId, TValue value)
{
    public UIMP20Header<PARAM_ID> Header = new(source, destination, COMMAND_CODE.CMD_CODE_SET_PARAM_REQ, CMD_GROUP_ID.CMD_GROUP_ID_PARAM, paramId);
    public TValue Value = value;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct GetStatusV2<TId>(SourcePart sourceId, DestinationPart destId, CMD_GROUP_ID devId, TId paramId)
{
    public UIMP20Header<TId> Header = new(sourceId, destId, COMMAND_CODE.CMD_CODE_GET_STATUS_REQ, devId, paramId);
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct SetStatusV2<TId, TData>(SourcePart source, DestinationPart destination, CMD_GROUP_ID idGroup, TId id, TData content)
{
    public UIMP20Header<TId> Header = new(source, destination, COMMAND_CODE.CMD_CODE_SET_STATUS_REQ, idGroup, id);
    public TData Data = content;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct RunCommandV2<TId>(SourcePart source, DestinationPart destination, CMD_GROUP_ID idGroup, TId id)
{
    public UIMP20Header<TId> Header = new(source, destination, COMMAND_CODE.CMD_CODE_RUN_COMMAND_REQ, idGroup, id);
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct RunCommandV2<TId, TData>(SourcePart source, DestinationPart destination, CMD_GROUP_ID idGroup, TId id, TData content)
{
    public UIMP20Header<TId> Header = new(source, destination, COMMAND_CODE.CMD_CODE_RUN_COMMAND_REQ, idGroup, id);
    public TData Data = content;
}
