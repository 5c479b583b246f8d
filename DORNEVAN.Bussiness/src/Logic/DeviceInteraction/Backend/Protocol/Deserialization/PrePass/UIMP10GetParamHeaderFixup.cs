/*
 * Corrects the destination field of the transport header in the caller's buffer to the code given
 * at construction. It then hands the same buffer to the inner prepass, so that prepass's header
 * checks see the corrected destination.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.PrePass;

internal readonly ref struct UIMP10GetParamHeaderFixup<TInnerProcessor>(DEST_CODE destinationCode, TInnerProcessor innerProcessor) : IPrePassProcessor
    where TInnerProcessor : IPrePassProcessor, allows ref struct
{
    private readonly TInnerProcessor innerProcessor = innerProcessor;

    public OptimizedResult<ReadOnlySpan<byte>> Execute(Span<byte> bytes)
    {
        var headerSize = Unsafe.SizeOf<UIMPTransport>();
        if (bytes.Length < headerSize)
        {
            return new InvalidOperationException($"Invalid header size [{bytes.Length}] required for transport header fix which requires [{headerSize}] bytes at least");
        }
        ref var transportReference = ref Unsafe.As<byte, UIMPTransport>(ref MemoryMarshal.GetReference(bytes));
        var destination = transportReference.Destination;
        if ((DEST_CODE)destination.Dest != destinationCode)
        {
            // The write goes into the caller's span, so the change stays in the buffer after
            // Execute returns; when the field already matches, nothing is written.
            transportReference.Destination = new DestinationPart(destinationCode);
        }
        return innerProcessor.Execute(bytes);
    }
}
