/*
 * Wraps another parser for responses that begin with a two-byte event id. After checking that at
 * least two bytes are present, it skips them and passes the rest to the inner parser, returning
 * that parser's result unchanged. Both forms are ref structs, so the inner parser may itself be a
 * ref struct. The first form serves parsers returning plain Result, the second those returning
 * Result<TResult>.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using IglaLib;
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;

[StructLayout(LayoutKind.Auto)]
internal readonly ref struct EventIdParser<TUserDataProcessor>
    : IUserDataProcessor
    where TUserDataProcessor : IUserDataProcessor, allows ref struct
{
    private readonly EVENT_ID eventId;
    private readonly TUserDataProcessor innerParser;

    public EventIdParser(
        EVENT_ID eventId,
        TUserDataProcessor innerParser)
    {
        this.eventId = eventId;
        this.innerParser = innerParser;
    }

    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < sizeof(ushort))
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for event id response; awaiting [{sizeof(ushort)}]");
        }

        // A response of exactly two bytes gives the inner parser an empty span, so that parser's
        // own length check decides the outcome.
        var innerBytes = bytes.Slice(start: sizeof(ushort));
        // Execute runs on a local copy of the readonly field, so any state the inner parser
        // changes during the call never reaches this wrapper.
        var inner = this.innerParser;

        return inner.Execute(innerBytes);
    }
}

[StructLayout(LayoutKind.Auto)]
internal readonly ref struct EventIdParser<TUserDataProcessor, TResult>
    : IUserDataProcessor<TResult>
    where TUserDataProcessor : IUserDataProcessor<TResult>, allows ref struct
{
    private readonly EVENT_ID eventId;
    private readonly TUserDataProcessor parser;

    public EventIdParser(
        EVENT_ID eventId,
        TUserDataProcessor parser)
    {
        this.eventId = eventId;
        this.parser = parser;
    }

    public Result<TResult> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < sizeof(ushort))
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for event id response; awaiting [{sizeof(ushort)}]");
        }

        // Same skip as the non-generic form: two bytes are dropped and the inner parser sees only
        // what follows.
        var innerBytes = bytes.Slice(start: sizeof(ushort));
        var inner = this.parser;

        return inner.Execute(innerBytes);
    }
}
