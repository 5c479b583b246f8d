using System.Runtime.InteropServices;

namespace Author.GlobalConf;

/// <summary>
/// Байт «Получатель» заголовка: код сервера.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct DestinationPart
{
    public byte Value;

    public DestinationPart(byte dest) => Value = dest;
    public DestinationPart(SERVER_CODE_TYPE dest) => Value = (byte)dest;

    public static implicit operator DestinationPart(SERVER_CODE_TYPE dest) => new(dest);

    public readonly byte Dest => Value;

    /// <summary>
    /// Получатель запроса становится отправителем ответа.
    /// </summary>
    public readonly SourcePart ToSourceCode() => new(Value);

    public static DestinationPart Nrf => new(SERVER_CODE_TYPE.SERVER_CODE_BLE_SUBSYSTEM);
}
