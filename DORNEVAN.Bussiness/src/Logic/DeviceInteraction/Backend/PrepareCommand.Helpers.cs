using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal readonly ref partial struct CommandStructDataHelper<T>
{
    /// <summary>
    /// Works on the caller's struct itself: writes through GetCommandRef change it.
    /// </summary>
    public CommandStructDataHelper(in T command)
    {
        // The ref points into the caller's struct, so the struct must outlive this helper. Being a
        // ref struct keeps the helper on the stack.
        inputCommandPtr = ref Unsafe.As<T, byte>(ref Unsafe.AsRef(in command));
    }

    private Span<byte> Span => MemoryMarshal.CreateSpan(ref inputCommandPtr, Unsafe.SizeOf<T>());

    public ref TOutput GetCommandRef<TOutput>() => ref Unsafe.As<byte, TOutput>(ref inputCommandPtr);
}

internal readonly ref partial struct CommandWithAdditionalPacketDataHelper<T>
{
    public CommandWithAdditionalPacketDataHelper(in T command, ref byte data, int size)
    {
        // data may be the reference of an empty span. It is read only when size is nonzero.
        inputCommandPtr = ref Unsafe.As<T, byte>(ref Unsafe.AsRef(in command));
        this.data = ref data;
        this.size = size;
    }

    private Span<byte> CommandSpan => MemoryMarshal.CreateSpan(ref inputCommandPtr, Unsafe.SizeOf<T>());

    private ReadOnlySpan<byte> DataSpan => size == 0 ? ReadOnlySpan<byte>.Empty : MemoryMarshal.CreateReadOnlySpan(ref data, size);

    public ref TOutput GetCommandRef<TOutput>() => ref Unsafe.As<byte, TOutput>(ref inputCommandPtr);
}
