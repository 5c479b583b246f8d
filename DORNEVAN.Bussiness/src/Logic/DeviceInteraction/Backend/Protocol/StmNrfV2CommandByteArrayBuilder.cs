/*
 * Builds a version 2 command. It starts with a six-byte header: source, destination, command,
 * group id and a two-byte id. Payload bytes follow in the order they are added.
 * ChangePhysicalInterface can later replace the source byte with one that packs an interface and
 * the client together. ToByteArray returns a copy of the current bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

internal class StmNrfV2CommandByteArrayBuilder<TId>: ICommandByteArrayBuilder, ICommandByteArray where TId: struct
{
    private const int SourceByteIndex = 0;
    private readonly List<byte> streamByteArray;

    public StmNrfV2CommandByteArrayBuilder(
        GlobalConf.CLIENT_CODE_TYPE source,
        GlobalConf.SERVER_CODE_TYPE destination,
        GlobalConf.COMMAND_CODE_TYPE command,
        GlobalConf.CMD_GROUP_ID idGroup,
        TId id)
    {
        // TId is read as its first two bytes, and BitConverter writes them in machine order, so id
        // 0x0105 becomes 05 01 on little-endian.
        var idBytes = BitConverter.GetBytes(Unsafe.As<TId, UInt16>(ref id));

        streamByteArray = new List<byte>
        {
            (byte) source,
            (byte) destination,
            (byte) command,
            (byte) idGroup,
        };

        this.streamByteArray.AddRange(idBytes);
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ICommandByteArrayBuilder AddSingleRawByte(byte @byte)
    {
        this.streamByteArray.Add(@byte);
        return this;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ICommandByteArrayBuilder AddRawBytes(IEnumerable<byte> bytes)
    {
        this.streamByteArray.AddRange(bytes);
        return this;
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public void ChangePhysicalInterface(GlobalConf.PHY_IFACE_TYPE iface)
    {
        // UNDEFINED and BLUETOOTH_ID leave the source byte as the plain client code.
        if (iface == GlobalConf.PHY_IFACE_TYPE.UNDEFINED)
            return;

        if (iface == GlobalConf.PHY_IFACE_TYPE.BLUETOOTH_ID)
            return;

        // The current byte 0 is read back as the client before it is packed with the interface.
        var client = (GlobalConf.CLIENT_CODE_TYPE)this.streamByteArray[SourceByteIndex];

        var interfaceClientByte = new ValueTuple<GlobalConf.PHY_IFACE_TYPE, GlobalConf.CLIENT_CODE_TYPE>(iface, client).PackInterfaceAndClientToByte();
        this.streamByteArray[SourceByteIndex] = interfaceClientByte;
    }


    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public byte[] ToByteArray()
    {
        return this.streamByteArray.ToArray();
    }
}
