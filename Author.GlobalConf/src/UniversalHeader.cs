using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Author.GlobalConf;

/// <summary>
/// Сообщения в SigmaCAN используют 8 байтовый заголовок: 
/// 2 байта для указания отправителя в поле CLIENT_TYPE, 
/// 2 байта для указания получателя SERVER_TYPE, 
/// 2 байта для указания команды в CMD, 
/// 2 байта зарезервированы.
/// </summary>
public struct UniversalHeader
{
    /// <summary>
    /// Fields follow the wire order (sender, receiver, command) because AsUniversalHeader lays this
    /// struct directly over the received bytes; reordering them or changing their sizes changes how
    /// every header is read.
    /// </summary>
    public SourcePart Client;
    public DestinationPart Server;
    public COMMAND_CODE_TYPE Command;

    /// <summary>
    /// Поле «Отправитель» в заголовке соответствует указанному.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsValidClient(CLIENT_CODE_TYPE client) => this.Client.Source == (byte)client;
    /// <summary>
    /// Поле «Получатель» в заголовке соответствует указанному.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsValidServer(SERVER_CODE_TYPE server) => this.Server.Dest == (byte)server;
    /// <summary>
    /// Поле «Команда» в заголовке соответствует указанному.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public bool IsValidCommand(COMMAND_CODE_TYPE command) => this.Command == command;

    /// <summary>
    /// Taken from the real struct layout rather than fixed at 8, so it follows any size change in
    /// SourcePart, DestinationPart or the command type.
    /// </summary>
    public static int Size = Unsafe.SizeOf<UniversalHeader>();
}
public static class UniversalHeaderExtensions
{
    /// <summary>
    /// Reinterprets the start of the buffer with no length check, so the caller must pass at least
    /// Size bytes. The returned ref points into the buffer itself, so writes through it change that
    /// memory.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ref UniversalHeader AsUniversalHeader(this ReadOnlyMemory<byte> self) => ref Unsafe.As<byte, UniversalHeader>(ref MemoryMarshal.GetReference(self.Span));
}
