/*
 * Rents one pooled byte array that holds a command followed by room for its stuffed, zero-framed
 * form. Callers write the command through GetCommandMemory, call GetStuffedDataFromCommandMemory
 * to build the frame, and must call Dispose to return the buffer, which is cleared on return.
 */
using System;
using System.Buffers;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    internal readonly struct CommandEncodingContents : IDisposable
    {
        private const int BeginEndBytesCount = 2;

        private readonly int commandLength;
        private readonly ArrayPool<byte> bufferManager;
        private readonly byte[] buffer;

        public CommandEncodingContents(int commandLength)
            : this(ArrayPool<byte>.Shared, commandLength) { }

        public CommandEncodingContents(ArrayPool<byte> bufferManager, int commandLength)
        {
            this.commandLength = commandLength;
            this.bufferManager = bufferManager ?? throw new ArgumentNullException(nameof(bufferManager));
            // For a 4-byte command this rents at least 14 bytes: 4 for the command and at least 10
            // after it, which leaves a stuffed area of twice the command length plus the two zero
            // delimiters.
            buffer = bufferManager.Rent(CalculateBufferLengthWithStuffingLength(commandLength));
        }

        public void Dispose()
        {
            bufferManager.Return(buffer, true);
        }

        public Memory<byte> GetCommandMemory => buffer.AsMemory(0, commandLength);

        public ReadOnlyMemory<byte> GetStuffedDataFromCommandMemory()
        {
            var wholeMemory = buffer.AsMemory(commandLength);
            var wholeSpan = wholeMemory.Span;
            var additionalLength = CuckooStuffing.Stuff(wholeSpan.Slice(1), GetCommandMemory.Span);
            wholeSpan[0] = 0;
            wholeSpan[additionalLength + 1] = 0;
            return wholeMemory.Slice(0, additionalLength + 2);
        }

        private static int CalculateBufferLengthWithStuffingLength(int commandLength)
        {
            return commandLength * 3 + BeginEndBytesCount;
        }
    }
}
