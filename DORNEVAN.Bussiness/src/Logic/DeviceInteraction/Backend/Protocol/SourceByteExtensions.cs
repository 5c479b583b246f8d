namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

/// <summary>
/// The sender byte of a UIMP frame, laid out by <see cref="SourcePart"/>: client code in bits 0–4,
/// the physical interface the reply must take in bits 5–7.
/// </summary>
internal static class SourceByteExtensions
{
    public static byte PackInterfaceAndClientToByte(this PHY_IFACE_TYPE iface, CLIENT_CODE_TYPE client)
        => new SourcePart(client) { Interface = iface }.Value;

    public static byte PackInterfaceAndClientToByte(this (PHY_IFACE_TYPE Interface, CLIENT_CODE_TYPE Client) self)
        => self.Interface.PackInterfaceAndClientToByte(self.Client);

    /// <summary>
    /// The client or server code of a sender/receiver byte, without the interface bits.
    /// </summary>
    public static byte UnpackServerOrClientByteFromByte(this byte self) => new SourcePart(self).Source;
}
