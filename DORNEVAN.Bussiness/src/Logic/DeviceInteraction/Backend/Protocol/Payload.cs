namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

/// <summary>
/// The bytes of a value as it is sent in a SetParam (little-endian, its memory layout).
/// </summary>
internal static class Payload
{
    public static byte[] Bytes<T>(T value)
        => MemoryMarshal.CreateReadOnlySpan(ref Unsafe.As<T, byte>(ref value), Unsafe.SizeOf<T>()).ToArray();
}

/// <summary>
/// A payload built once and sent unchanged on every attempt.
/// </summary>
internal readonly struct FixedPayload(byte[] bytes)
{
    public ReadOnlySpan<byte> AsReadOnlySpan() => bytes;
}
