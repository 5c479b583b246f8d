/*
 * Builds a command as a byte list. The list starts with three header bytes, client, server and
 * command code, followed by payload bytes in the order they are added. For example, after
 * AddUShort(0x0102) on a little-endian machine the list is client, server, command, 02, 01.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;



internal class DefaultCommandByteArrayBuilder: ICommandByteArrayBuilder, ICommandByteArray
{
    private readonly List<byte> streamByteArray;
    public GlobalConf.CLIENT_CODE_TYPE Client { get; }
    public GlobalConf.SERVER_CODE_TYPE Server { get; }
    public GlobalConf.COMMAND_CODE_TYPE Command { get; }

    public DefaultCommandByteArrayBuilder(
        GlobalConf.CLIENT_CODE_TYPE source,
        GlobalConf.SERVER_CODE_TYPE destination,
        GlobalConf.COMMAND_CODE_TYPE command)
    {
        this.Client = source;
        this.Server = destination;
        this.Command = command;

        // Each enum is cast to byte, so only its low 8 bits reach the header.
        this.streamByteArray = new List<byte>
        {
            (byte) this.Client,
            (byte) this.Server,
            (byte) this.Command
        };
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ICommandByteArrayBuilder AddSingleRawByte(byte @byte)
    {
        this.streamByteArray.Add(@byte);
        return this;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public ICommandByteArrayBuilder AddRawBytes(IEnumerable<Byte> bytes)
    {
        this.streamByteArray.AddRange(bytes);
        return this;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public byte[] ToByteArray()
    {
        // Returns a copy, so the builder can keep growing after a snapshot is taken.
        return this.streamByteArray.ToArray();
    }
}
