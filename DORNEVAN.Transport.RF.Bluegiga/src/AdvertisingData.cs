using System.Buffers.Binary;
using System.Text;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// тип структуры рекламных данных (AD type)
/// </summary>
enum AdvertisingDataType : byte {
    IncompleteListOf16bitServiceUuids = 0x02,
    CompleteListOf16bitServiceUuids = 0x03,
    CompleteLocalName = 0x09,
    ManufacturerSpecificData = 0xFF,
}

/// <summary>
/// одна структура рекламных данных: тип и данные после байта типа
/// </summary>
sealed class AdvertisingData(AdvertisingDataType type, byte[] data) {
    public AdvertisingDataType Type { get; } = type;

    public byte[] Data { get; } = data;

    public string ToAsciiString() => Encoding.ASCII.GetString(Data);

    /// <summary>
    /// идентификатор производителя: первые два байта (LE) данных производителя
    /// </summary>
    public ushort GetManufacturerId() => Data.Length < 2 ? (ushort)0 : BinaryPrimitives.ReadUInt16LittleEndian(Data);

    /// <summary>
    /// данные производителя после идентификатора
    /// </summary>
    public DeviceData GetManufacturerData() => new DeviceData(Data.Length < 2 ? [] : Data[2..]);
}
