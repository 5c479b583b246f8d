/*
 * Reinterprets the start of a response span as a TStruct in place, after checking that the span
 * holds at least the struct's in-memory size; any trailing bytes are ignored.
 */
using DORNEVAN.Common;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;

internal readonly struct ByteMappedParser<TStruct>
    : IUserDataProcessor<TStruct>
{
    public Result<TStruct> Execute(ReadOnlySpan<byte> bytes)
    {
        int sizeOfStruct = Unsafe.SizeOf<TStruct>();
        if (bytes.Length < sizeOfStruct)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for response; awaiting [{sizeOfStruct}]");
        }

        return Unsafe.As<byte, TStruct>(
            ref MemoryMarshal.GetReference(bytes));
    }
}
