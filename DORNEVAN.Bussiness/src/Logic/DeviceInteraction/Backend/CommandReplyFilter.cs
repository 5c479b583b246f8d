/*
 * Routes command replies from the device into the AsyncCommandQueue, where waiting commands pick
 * them up. Applicable makes the same header checks as the event filter, but it accepts every valid
 * server-to-client frame whose command code is not CMD_EVENT. The two filters therefore split
 * valid replies between them. Process only enqueues the reply, which also signals the queue's
 * waiters.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.v2;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Headers;
using DORNEVAN.Transport;
using Author.GlobalConf;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal sealed class CommandReplyFilter : IReplyFilter
{
    private const string EventFilterName = "CommandReplyFilter";
    private const int MinCommandLength = 3; // 2 байта транспортного заголовка + 1 байт кода команды

    private readonly AsyncCommandQueue commandQueue;

    public CommandReplyFilter(AsyncCommandQueue commandQueue)
    {
        // The queue is shared with the code that waits for replies, so a null queue is refused at
        // construction.
        this.commandQueue = commandQueue ?? throw new ArgumentNullException(nameof(commandQueue));
    }

    public string Name => EventFilterName;

    // Определяет, должен ли ответ обработаться этим фильтром
    public bool Applicable(DeviceData response)
    {
        ReadOnlySpan<byte> line = response.AsReadOnlySpan();

        // Пустой ответ или слишком короткий для валидной команды
        if (line.IsEmpty)
            return false;

        // The command code is read at offset 2, so a 3-byte reply is the shortest one that can be
        // inspected.
        if (line.Length < MinCommandLength)
            return false;

        ref byte ptr = ref MemoryMarshal.GetReference(line);

        UIMPTransport header = Unsafe.As<byte, UIMPTransport>(ref ptr);
        // A reply comes from a server (byte 0) to a client (byte 1).
        bool srcCorrect = StmNRFV2Extensions.IsValidHeaderResponseForServerByte((DEST_CODE)header.Source.Source);
        bool dstCorrect = StmNRFV2Extensions.IsValidHeaderResponseForClientByte((SOURCE_CODE)header.Destination.Dest);

        // Невалидный заголовок - команды не матчатся
        if (!srcCorrect || !dstCorrect)
            return false;

        COMMAND_CODE cmd = Unsafe.As<byte, COMMAND_CODE>(ref Unsafe.Add(ref ptr, sizeof(ushort)));

        return cmd != COMMAND_CODE.CMD_EVENT;
    }

    public void Process(DeviceData response)
    {
        commandQueue.Enqueue(response);
    }
}
