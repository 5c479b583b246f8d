using System.Runtime.CompilerServices;
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace DORNEVAN.Common.Buffers;

public static class ByteArrayServices
{
    /// <summary>Create byte array from structure</summary>
    /// <exception cref="InvalidOperationException"><typeparamref name="T"/> contains pointers</exception>
    public static byte[] FromStructure<T>(in T source)
    {
        // The bytes are a raw bit copy, so any object reference inside T would be written out as a
        // meaningless address.
        if (RuntimeHelpers.IsReferenceOrContainsReferences<T>())
        {
            throw new InvalidOperationException("Invalid type: struct must not contain GC-pointers or raw pointers");
        }

        var buffer = GC.AllocateUninitializedArray<byte>(Unsafe.SizeOf<T>(), false);
        // This is an unaligned write because the start of a byte array's data has no alignment
        // guarantee for T.
        Unsafe.WriteUnaligned(ref MemoryMarshal.GetArrayDataReference(buffer), source);
        
        return buffer;
    }

    /// <summary>
    /// Reverse endianness for struct.
    /// This method does not check any, so leaving struct as reversed is meaning less.
    /// So should use when serialize struct to byte[] for sent to peer, and reverse bytes for
    /// retrieve to original.
    /// See the <see cref="FromStructure{T}"/></summary>
    /// <remarks>Restore to endianness of peer by BinaryPrimitives</remarks>
    /// <typeparam name="TStruct">Type of struct that use for reverse target</typeparam>
    /// <typeparam name="TValue">Type of value</typeparam>
    /// <returns>Reversed endianness <typeparamref name="TStruct"/> instance</returns>
    /// <exception cref="InvalidOperationException"><typeparamref name="TStruct"/> contains pointers</exception>
    /// <exception cref="NotSupportedException">Not-supported type of <typeparamref name="TValue"/></exception>
    public static TStruct ReverseEndianness<TStruct, TValue>(TStruct input)
        where TValue : struct
    {
        if (RuntimeHelpers.IsReferenceOrContainsReferences<TStruct>())
        {
            throw new InvalidOperationException("Input struct cannot use GC pointers or references");
        }

        // Only the type of TValue matters here. It picks the width of the swap; for example, int
        // turns 0x11223344 into 0x44332211.
        switch (default(TValue))
        {
            // Single-byte values have no byte order, so the input comes back unchanged.
            case byte:  return input;
            case sbyte: return input;

            case short:
            {
                var temp = BinaryPrimitives.ReverseEndianness(Unsafe.As<TStruct, short>(ref input));
                return Unsafe.As<short, TStruct>(ref temp);
            }
            case ushort:
            {
                var temp = BinaryPrimitives.ReverseEndianness(Unsafe.As<TStruct, ushort>(ref input));
                return Unsafe.As<ushort, TStruct>(ref temp);
            }
            
            case int:
            {
                var temp = BinaryPrimitives.ReverseEndianness(Unsafe.As<TStruct, int>(ref input));
                return Unsafe.As<int, TStruct>(ref temp);
            }
            case uint:
            {
                var temp = BinaryPrimitives.ReverseEndianness(Unsafe.As<TStruct, uint>(ref input));
                return Unsafe.As<uint, TStruct>(ref temp);
            }
            
            case long:
            {
                var temp = BinaryPrimitives.ReverseEndianness(Unsafe.As<TStruct, long>(ref input));
                return Unsafe.As<long, TStruct>(ref temp);
            }
            case ulong:
            {
                // Reversing through long gives the same bits as reversing through ulong, since
                // only the byte order changes.
                var temp = BinaryPrimitives.ReverseEndianness(Unsafe.As<TStruct, long>(ref input));
                return Unsafe.As<long, TStruct>(ref temp);
            }
        }

        // Any other TValue ends here, including float, double and enums.
        throw new NotSupportedException("Type is not supported for conversion");
    }
}
