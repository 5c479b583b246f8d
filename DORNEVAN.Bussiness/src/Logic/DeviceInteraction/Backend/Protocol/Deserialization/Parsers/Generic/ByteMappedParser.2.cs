/*
 * Reinterprets the start of a payload as a TStruct value by reading its bytes in place, after
 * checking that the span holds at least Unsafe.SizeOf<TStruct>() bytes; any extra bytes are
 * ignored.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic
{
    internal readonly struct ByteMappedParser<TStruct> : IUserDataProcessor<TStruct>
    {
        public Result<TStruct> Execute(ReadOnlySpan<byte> bytes)
        {
            var len = Unsafe.SizeOf<TStruct>();
            if (bytes.Length < len)
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for response; awaiting [{len}]");

            // The byte layout of TStruct must match the wire layout, because no byte-order
            // conversion is done here.
            return Unsafe.As<byte, TStruct>(ref MemoryMarshal.GetReference(bytes));
        }
    }
}
