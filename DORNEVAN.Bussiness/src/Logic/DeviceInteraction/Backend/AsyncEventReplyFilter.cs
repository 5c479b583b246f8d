/*
 * Recognises unsolicited event frames among device replies so that they are matched, and then
 * dropped, by a filter whose processing does nothing. Applicable reads a transport header straight
 * from the start of the reply bytes. It checks that the source and destination bytes mark a
 * server-to-client reply, then reads the command code two bytes in and accepts only CMD_EVENT.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.v2;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Transport;
using Author.GlobalConf;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal sealed class AsyncEventReplyFilter : IReplyFilter
{
    private const string EventFilterName = "IglaxAsyncEventFilter";

    public string Name => EventFilterName;

    public bool Applicable(DeviceData response)
    {
        ReadOnlySpan<byte> line = response.AsReadOnlySpan();

        // Пустой ответ
        if (line.IsEmpty)
            return false;

        // Контрольная структура ответа
        if (line.Length < 6)
            return false;

        // Replies shorter than 6 bytes were rejected above, so reading the header and the command
        // byte at offset 2 stays inside the span.
        ref byte ptr = ref MemoryMarshal.GetReference<byte>(line);

        UIMPTransport header = Unsafe.As<byte, UIMPTransport>(ref ptr);
        // A reply comes from a server (byte 0) to a client (byte 1).
        bool srcCorrect = StmNRFV2Extensions.IsValidHeaderResponseForServerByte((DEST_CODE)header.Source.Source);
        bool dstCorrect = StmNRFV2Extensions.IsValidHeaderResponseForClientByte((SOURCE_CODE)header.Destination.Dest);

        if (!srcCorrect || !dstCorrect)
            return false;

        // The command code sits right after the two transport bytes, at offset sizeof(ushort) = 2.
        COMMAND_CODE cmd = Unsafe.As<byte, COMMAND_CODE>(ref Unsafe.Add(ref ptr, sizeof(ushort)));

        return cmd == COMMAND_CODE.CMD_EVENT;
    }

    // Сам обработчик ничего не делает. Большего пока не нужно.
    public void Process(DeviceData response)
    {
    }
}
