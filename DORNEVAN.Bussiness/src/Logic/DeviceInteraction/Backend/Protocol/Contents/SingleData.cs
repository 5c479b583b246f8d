using DORNEVAN.Common.Buffers;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Contents;

/// <summary>
/// Стандартный контент Protocol.Body, хранящий ровно одну структуру
/// </summary>
/// <typeparam name="TStruct">Тип данных</typeparam>
/// <typeparam name="TValue">Тип значения</typeparam>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal readonly struct SingleDataLittleEndian<TStruct, TValue>
    where TValue : struct
{
    /// <summary>
    /// Stored in little-endian order, so its bytes can be sent as is on any host; Pack = 1 keeps
    /// the layout free of padding.
    /// </summary>
    public readonly TStruct Data;

    /// <summary>
    /// Avoids the boxing cost of Enum.HasFlag by doing a plain bitwise test that the JIT can
    /// inline.
    /// </summary>
    public SingleDataLittleEndian(TStruct data)
    {
        if (BitConverter.IsLittleEndian)
        {
            Data = data;
        }
        else
        {
            // Big-endian hosts swap the bytes of each TValue field so the stored layout matches
            // little-endian.
            Data = ByteArrayServices.ReverseEndianness<TStruct, TValue>(data);
        }
    }
}
