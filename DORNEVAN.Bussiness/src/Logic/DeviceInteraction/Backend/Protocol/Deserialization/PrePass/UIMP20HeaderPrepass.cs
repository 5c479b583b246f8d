/*
 * Checks that a UIMP 2.0 reply belongs to the request it answers. The constructor captures from
 * the request header the expected response source and destination, swapped from the request, plus
 * the command code, the group id and a 16-bit id. Execute reads the reply in place and compares
 * the source at byte 0, destination at byte 1, command at byte 2, group id at byte 3 and id at
 * bytes 4-5. On success it returns the bytes after the header, which the user-data processors
 * parse. The first mismatch returns an InvalidOperationException result naming the expected value.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;

[StructLayout(LayoutKind.Auto)]
internal readonly struct UIMP20HeaderPrepass<TId> : IPrePassProcessor
    where TId : Enum
{
    /// <summary>
    /// Expected values for the reply, set once by the constructor and only read by Execute.
    /// </summary>
    private readonly SourcePart sourceCodeRequest;
    private readonly DestinationPart destinationCodeRequest;
    private readonly COMMAND_CODE commandCodeRequest;
    private readonly CMD_GROUP_ID groupIdRequest;
    private readonly ushort idRequest;

    public UIMP20HeaderPrepass(in UIMP20Header<TId> header)
    {
        //request transport source will become response destination
        sourceCodeRequest = header.Transport.Destination.ToSourceCode();
        //request transport destination will become response source
        destinationCodeRequest = header.Transport.Source.ToDestinationCode();
        commandCodeRequest = header.Command;
        groupIdRequest = header.GroupId;
        // The id enum is reinterpreted as its first two bytes, giving the 16-bit value compared
        // against bytes 4-5 of the reply.
        idRequest = Unsafe.As<TId, ushort>(ref Unsafe.AsRef(in header.Id));
    }

    public OptimizedResult<ReadOnlySpan<byte>> Execute(Span<byte> bytes)
    {
        // A packet shorter than the whole header is rejected before any field is read, so the
        // fixed offsets below stay inside the span.
        var headerSize = Unsafe.SizeOf<UIMP20Header<TId>>();
        if (bytes.Length < headerSize)
        {
            return new InvalidOperationException($"Invalid header size [{bytes.Length}] for UIMP 2.0 response which requires [{headerSize}] bytes at least");
        }
        ref var responseStart = ref MemoryMarshal.GetReference(bytes);
        ref var sourcePartReference = ref Unsafe.As<byte, SourcePart>(ref responseStart);
        var responseSource = sourcePartReference.Source;
        if (responseSource != sourceCodeRequest.Source)
        {
            return new InvalidOperationException($"Response source code [{sourcePartReference.Source}] invalid; required: [{sourceCodeRequest.Source}]");
        }
        ref var destinationPartReference = ref Unsafe.As<byte, DestinationPart>(ref Unsafe.Add(ref responseStart, 1));
        var responseDestination = destinationPartReference.Dest;
        if (responseDestination != destinationCodeRequest.Dest)
        {
            return new InvalidOperationException($"Response destination code [{destinationPartReference.Dest}] invalid; required: [{destinationCodeRequest.Dest}]");
        }
        ref var commandCodeDataRef = ref Unsafe.As<byte, COMMAND_CODE>(ref Unsafe.Add(ref responseStart, 2));
        // Request commands map to their answer codes: for example, a GET_PARAM_REQ request accepts
        // only GET_PARAM_ANS. A run-command call accepts either an answer or a command event, and
        // any other request command leaves the reply's command byte unchecked.
        if (commandCodeRequest == COMMAND_CODE.CMD_CODE_SET_PARAM_REQ && commandCodeDataRef != COMMAND_CODE.CMD_CODE_SET_PARAM_ANS)
        {
            return new InvalidOperationException($"Response command code [{commandCodeDataRef}] invalid; required: [{nameof(COMMAND_CODE)}.{nameof(COMMAND_CODE.CMD_CODE_SET_PARAM_ANS)}]");
        }
        if (commandCodeRequest == COMMAND_CODE.CMD_CODE_GET_PARAM_REQ && commandCodeDataRef != COMMAND_CODE.CMD_CODE_GET_PARAM_ANS)
        {
            return new InvalidOperationException($"Response command code [{commandCodeDataRef}] invalid; required: [{nameof(COMMAND_CODE)}.{nameof(COMMAND_CODE.CMD_CODE_GET_PARAM_ANS)}]");
        }
        if (commandCodeRequest == COMMAND_CODE.CMD_CODE_SET_STATUS_REQ && commandCodeDataRef != COMMAND_CODE.CMD_CODE_SET_STATUS_ANS)
        {
            return new InvalidOperationException($"Response command code [{commandCodeDataRef}] invalid; required: [{nameof(COMMAND_CODE)}.{nameof(COMMAND_CODE.CMD_CODE_SET_STATUS_ANS)}]");
        }
        if (commandCodeRequest == COMMAND_CODE.CMD_CODE_GET_STATUS_REQ && commandCodeDataRef != COMMAND_CODE.CMD_CODE_GET_STATUS_ANS)
        {
            return new InvalidOperationException($"Response command code [{commandCodeDataRef}] invalid; required: [{nameof(COMMAND_CODE)}.{nameof(COMMAND_CODE.CMD_CODE_GET_STATUS_ANS)}]");
        }
        if (commandCodeRequest == COMMAND_CODE.CMD_CODE_RUN_COMMAND_CALL && commandCodeDataRef != COMMAND_CODE.CMD_CODE_RUN_COMMAND_ANS && commandCodeDataRef != COMMAND_CODE.CMD_CODE_COMMAND_EVENT)
        {
            return new InvalidOperationException($"Response command code [{commandCodeDataRef}] invalid; required: [{nameof(COMMAND_CODE)}.{nameof(COMMAND_CODE.CMD_CODE_RUN_COMMAND_ANS)}] or [{nameof(COMMAND_CODE)}.{nameof(COMMAND_CODE.CMD_CODE_COMMAND_EVENT)}]");
        }
        ref var groupIdDataRef = ref Unsafe.As<byte, CMD_GROUP_ID>(ref Unsafe.Add(ref responseStart, 3));
        if (groupIdRequest != groupIdDataRef)
        {
            return new InvalidOperationException($"Response group id [{groupIdDataRef}] invalid; required: [{groupIdRequest}]");
        }
        // The id is read in the host's byte order, matching how idRequest was taken from the
        // request enum.
        ref var idDataRef = ref Unsafe.As<byte, ushort>(ref Unsafe.Add(ref responseStart, 4));
        if (idRequest != idDataRef)
        {
            return new InvalidOperationException($"Response ID [{idDataRef}] invalid; required: [{idRequest}]");
        }
        // Only the payload after the header is returned; the header bytes are never modified here.
        return new OptimizedResult<ReadOnlySpan<byte>>((ReadOnlySpan<byte>)bytes.Slice(headerSize));
    }
}
