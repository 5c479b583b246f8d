using System.Runtime.InteropServices;

namespace Author.GlobalConf;

/// <summary>
/// Байт «Отправитель» заголовка: код клиента в битах 0–4, физический интерфейс
/// (PHY_IFACE_TYPE), по которому должен прийти ответ, в битах 5–7.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1)]
public struct SourcePart
{
    private const byte SourceMask = 0x1F;
    private const int InterfaceShift = 5;

    public byte Value;

    public SourcePart(byte source) => Value = source;
    public SourcePart(CLIENT_CODE_TYPE source) => Value = (byte)source;

    public static implicit operator SourcePart(CLIENT_CODE_TYPE source) => new(source);

    /// <summary>
    /// Код клиента без битов интерфейса.
    /// </summary>
    public readonly byte Source => (byte)(Value & SourceMask);

    public PHY_IFACE_TYPE Interface
    {
        readonly get => (PHY_IFACE_TYPE)(Value >> InterfaceShift);
        set => Value = (byte)(Source | ((int)value << InterfaceShift));
    }

    /// <summary>
    /// Отправитель запроса становится получателем ответа.
    /// </summary>
    public readonly DestinationPart ToDestinationCode() => new(Source);

    public static SourcePart Pc => new(CLIENT_CODE_TYPE.CLIENT_CODE_EXTERNAL_SOFT);
}
