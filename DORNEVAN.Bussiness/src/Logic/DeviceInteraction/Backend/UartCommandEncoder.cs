/*
 * Prepares a command for the UART. Without stuffing, the bytes are copied unchanged; with
 * stuffing, they are stuffed and framed by one zero byte before and one after.
 */
#nullable enable

using System;
using System.Security.Cryptography;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class UartCommandEncoder
{
    private const int BeginEndBytesCount = 2; // BEGIN: byte(0); END: byte(0);

    public static byte[] Encode(bool requiresStuffing, Span<byte> inputData)
    {
        if (!requiresStuffing)
            return inputData.ToArray();


        if (inputData == default(Span<byte>))
            throw new ArgumentNullException(nameof(inputData));


        if (inputData.IsEmpty)
            return Array.Empty<byte>();


        // Allots twice the input length for the stuffed data plus the two frame zeros; for
        // example, 3 input bytes need 8.
        var length = inputData.Length * 2 + BeginEndBytesCount;
        var buffer = System.Buffers.ArrayPool<byte>.Shared.Rent(length);
        var span = new Span<byte>(buffer);
        // Rented arrays can hold old data. Zeroing makes byte 0 and the byte after the stuffed
        // data serve as the frame markers.
        CryptographicOperations.ZeroMemory(span);


        var count = CuckooStuffing.Stuff(span[1..], inputData);
        var spanData = span[..(count + BeginEndBytesCount)];
        var result = spanData.ToArray();

        // The result is copied out before the buffer goes back to the pool.
        System.Buffers.ArrayPool<byte>.Shared.Return(buffer);

        return result;
    }
}
