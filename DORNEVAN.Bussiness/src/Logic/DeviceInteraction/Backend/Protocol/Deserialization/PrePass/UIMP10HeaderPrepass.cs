/*
 * Checks that a UIMP 1.0 reply matches the request it answers. The constructor captures from the
 * request header the expected response source and destination, swapped from the request, and the
 * command code as a byte. Execute compares bytes 0, 1 and 2 of the reply against these values and,
 * on success, returns the bytes after the header.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;

internal readonly struct UIMP10HeaderPrepass<TCommandCode> : IPrePassProcessor
    where TCommandCode : Enum
{
    private readonly SourcePart sourceCodeRequest;
    private readonly DestinationPart destinationCodeRequest;
    private readonly byte commandCodeRequest;

    public UIMP10HeaderPrepass(in UIMP10Header<TCommandCode> header)
    {
        //request transport source will become response destination
        sourceCodeRequest = header.Transport.Destination.ToSourceCode();
        //request transport destination will become response source
        destinationCodeRequest = header.Transport.Source.ToDestinationCode();
        // The command enum is reinterpreted as its first byte in memory, so only that byte is
        // compared later.
        commandCodeRequest = Unsafe.As<TCommandCode, byte>(ref Unsafe.AsRef(in header.Command));
    }

    public OptimizedResult<ReadOnlySpan<byte>> Execute(Span<byte> bytes)
    {
        // The length check uses the full header size even though only three bytes are compared, so
        // a shorter packet is rejected before any field is read.
        var headerSize = Unsafe.SizeOf<UIMP10Header<TCommandCode>>();
        if (bytes.Length < headerSize)
        {
            return new InvalidOperationException($"Invalid header size [{bytes.Length}] for IGLA STM-NRF response which requires [{headerSize}] bytes at least");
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
        // Unlike the UIMP 2.0 prepass, the reply must echo the request's command byte exactly.
        ref var commandCodeDataRef = ref Unsafe.Add(ref responseStart, 2);
        if (commandCodeRequest != commandCodeDataRef)
        {
            return new InvalidOperationException($"Response command code [{commandCodeDataRef}] invalid; required: [{commandCodeRequest}]");
        }
        return new OptimizedResult<ReadOnlySpan<byte>>((ReadOnlySpan<byte>)bytes.Slice(headerSize));
    }
}
