/*
 * Turns a command struct, optionally followed by raw payload bytes, into the byte frame sent to a
 * device. FromStruct and FromStructAndAdditionalData wrap the input in a helper ref struct, write
 * the low-level device's physical interface into the SourcePart at the start of the struct unless
 * it is PHY_NONE, then call GetData. GetData copies the bytes into a new array, or, when the
 * device requires byte stuffing, stuffs them with CuckooStuffing into a buffer sized 2n + 2. That
 * buffer leaves one byte before the stuffed data and one after it.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal static class PrepareCommand
{
    /// <summary>
    /// TStruct must begin with a SourcePart, because GetCommandRef reinterprets the first bytes of
    /// the command as one.
    /// </summary>
    public static DeviceData FromStruct<TStruct>(IglaDevice device, in TStruct command)
    {
        var lowLevelDevice = device.LowLevelDevice;
        var targetInterface = lowLevelDevice.DeviceType;

        var helper = new CommandStructDataHelper<TStruct>(in command);
        // With PHY_NONE, the interface field keeps whatever value the struct was built with.
        if (targetInterface != PHY_IFACE.PHY_NONE)
        {
            helper.GetCommandRef<Author.GlobalConf.SourcePart>().Interface = targetInterface;
        }

        var data = helper.GetData(lowLevelDevice.RequiresByteStuffing);
        return data;
    }

    /// <summary>
    /// The additional bytes are placed directly after the struct bytes and are stuffed together
    /// with them.
    /// </summary>
    public static DeviceData FromStructAndAdditionalData<TStruct>(IglaDevice device, in TStruct command,
        ReadOnlySpan<byte> additionalData)
    {
        var lowLevelDevice = device.LowLevelDevice;
        var targetInterface = lowLevelDevice.DeviceType;
        // The span is passed as a reference to its first element plus a length, which the helper
        // keeps in its ref field and size field.
        ref var additionalDataRef = ref MemoryMarshal.GetReference(additionalData);
        var additionalDataSize = additionalData.Length;

        var helper = new CommandWithAdditionalPacketDataHelper<TStruct>(
            in command, ref additionalDataRef, additionalDataSize);

        if (targetInterface != PHY_IFACE.PHY_NONE)
        {
            helper.GetCommandRef<Author.GlobalConf.SourcePart>().Interface = targetInterface;
        }

        var data = helper.GetData(lowLevelDevice.RequiresByteStuffing);
        return data;
    }
}

/// <summary>
/// Builds the same frame as CommandStructDataHelper, but for a command held in a span whose length
/// is known only at runtime.
/// </summary>
file readonly ref struct RuntimeCommandSizeHelper
{
    private const int BeginEndBytesCount = 2;

    private readonly Span<byte> inputCommand;

    public Span<byte> Span => inputCommand;

    public RuntimeCommandSizeHelper(ReadOnlySpan<byte> inputCommand)
    {
        // Creates a writable span over the caller's read-only memory, so a write through
        // GetCommandRef changes the caller's bytes.
        this.inputCommand = MemoryMarshal.CreateSpan(ref MemoryMarshal.GetReference(inputCommand),
            inputCommand.Length);
    }

    public DeviceData GetData(bool useStuffing)
    {
        var additionalDataSize = inputCommand.Length;
        // In the worst case every byte doubles, plus two framing bytes; for example, a 10-byte
        // command needs a 22-byte buffer.
        var bufferSize = CalculateBufferLengthWithStuffingLength(useStuffing, additionalDataSize);

        var buffer = new byte[bufferSize];
        if (useStuffing)
        {
            // Stuffing starts at index 1, which keeps index 0 free for the leading byte; Stuff
            // returns the number of bytes it wrote.
            var stuffingSize = CuckooStuffing.Stuff(buffer.AsSpan(1), inputCommand);
            // The length stuffingSize + 2 covers the leading byte, the stuffed bytes and one
            // trailing byte.
            return new DeviceData(buffer.AsMemory(0, useStuffing ? stuffingSize + BeginEndBytesCount : stuffingSize));
        }

        // Without stuffing, the buffer has exactly the command's length and holds the raw bytes.
        inputCommand.CopyTo(buffer);
        return new DeviceData(buffer);
    }

    /// <summary>
    /// Nothing checks the size here, so the span must be at least as long as TOutput.
    /// </summary>
    public ref TOutput GetCommandRef<TOutput>() =>
        ref Unsafe.As<byte, TOutput>(ref MemoryMarshal.GetReference(inputCommand));

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int CalculateBufferLengthWithStuffingLength(bool useStuffing, int commandLength)
    {
        if (!useStuffing)
            return commandLength;
        // Example: a 12-byte command gives 12 * 2 + 2 = 26.
        return commandLength * 2 + BeginEndBytesCount;
    }
}

internal readonly ref partial struct CommandStructDataHelper<T>
{
    private const int BeginEndBytesCount = 2;

    /// <summary>
    /// Refers to the command's first byte; GetData reads the command through Span.
    /// </summary>
    private readonly ref byte inputCommandPtr;

    public DeviceData GetData(bool useStuffing)
    {
        // This is the size of T as laid out in memory, including any padding.
        int commandSize = Unsafe.SizeOf<T>();
        int bufferSize = CalculateBufferLengthWithStuffingLength(useStuffing, commandSize);
        var buffer = new byte[bufferSize];

        if (useStuffing)
        {
            var stuffingSize = CuckooStuffing.Stuff(buffer.AsSpan(1), Span);
            return new DeviceData(buffer.AsMemory(0, useStuffing ? stuffingSize + BeginEndBytesCount : stuffingSize));
        }

        Span.CopyTo(buffer);
        return new DeviceData(buffer);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int CalculateBufferLengthWithStuffingLength(bool useStuffing, int commandLength)
    {
        if (!useStuffing)
            return commandLength;
        return commandLength * 2 + BeginEndBytesCount;
    }
}

internal readonly ref partial struct CommandWithAdditionalPacketDataHelper<T>
{
    private const int BeginEndBytesCount = 2;

    private readonly ref byte inputCommandPtr;
    /// <summary>
    /// data and size together describe the additional payload that follows the command.
    /// </summary>
    private readonly ref byte data;
    private readonly int size;

    public DeviceData GetData(bool useStuffing)
    {
        int commandSize = Unsafe.SizeOf<T>();
        int additionalDataSize = size;
        int overallSize = commandSize + additionalDataSize;

        // Leaving the array uninitialized is fine, because the two copies below fill every byte:
        // for example, a 16-byte struct plus 5 data bytes fill exactly 21 bytes.
        var buffer = GC.AllocateUninitializedArray<byte>(overallSize);
        CommandSpan.CopyTo(buffer);
        DataSpan.CopyTo(buffer.AsSpan(commandSize));

        if (useStuffing)
        {
            // Stuffing reads the joined buffer into a second array sized 2n + 2, so 21 joined
            // bytes give 44.
            var innerTransferBuffer = new byte[CalculateBufferLengthWithStuffingLength(true, overallSize)];
            var stuffingSize = CuckooStuffing.Stuff(innerTransferBuffer.AsSpan(1), buffer);
            return new DeviceData(innerTransferBuffer.AsMemory(0, useStuffing ? stuffingSize + BeginEndBytesCount : stuffingSize));
        }

        return new DeviceData(buffer);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static int CalculateBufferLengthWithStuffingLength(bool useStuffing, int commandLength)
    {
        if (!useStuffing)
            return commandLength;
        return commandLength * 2 + BeginEndBytesCount;
    }
}
