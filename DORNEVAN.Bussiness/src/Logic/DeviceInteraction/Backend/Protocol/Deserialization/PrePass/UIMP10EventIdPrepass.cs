/*
 * Validates a UIMP 1.0 event reply. It runs the wrapped header prepass, then reads an EVENT_ID
 * from the start of the remaining payload. The packet is accepted only if that id equals the one
 * given at construction, and the bytes after the id are returned.
 */
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;

/// <summary>
/// USBtoSTM/STMtoUSB
/// Run command [TDriver] - event response.
/// </summary>
internal readonly struct UIMP10EventIdPrepass : IPrePassProcessor
{
    private readonly UIMP10HeaderPrepass<COMMAND_CODE_UIMP> headerPrepass;
    private readonly EVENT_ID eventIdRequest;

    public UIMP10EventIdPrepass(UIMP10HeaderPrepass<COMMAND_CODE_UIMP> headerPrepass, EVENT_ID eventId)
    {
        this.headerPrepass = headerPrepass;
        eventIdRequest = eventId;
    }

    public OptimizedResult<ReadOnlySpan<byte>> Execute(Span<byte> bytes)
    {
        var headerResult = headerPrepass.Execute(bytes);
        if (!headerResult)
        {
            return new OptimizedResult<ReadOnlySpan<byte>>(headerResult.Exception);
        }
        var responseSize = Unsafe.SizeOf<EVENT_ID>();
        if (headerResult.Value.Length < responseSize)
        {
            return new Exception($"Insufficient length [{headerResult.Value.Length}] for event id response; awaiting [{responseSize}]");
        }
        var data = headerResult.Value;
        // The event id is reinterpreted in place from the payload bytes, in the host's byte order,
        // with no copy.
        ref var dataEventId = ref Unsafe.As<byte, EVENT_ID>(ref MemoryMarshal.GetReference(data));
        if (dataEventId != eventIdRequest)
        {
            return new Exception($"Invalid event id [{dataEventId}] in response while [{eventIdRequest}] expected");
        }
        // The returned span starts right after the event id, so the next processor sees only the
        // event data.
        return new OptimizedResult<ReadOnlySpan<byte>>(data.Slice(responseSize));
    }
}
