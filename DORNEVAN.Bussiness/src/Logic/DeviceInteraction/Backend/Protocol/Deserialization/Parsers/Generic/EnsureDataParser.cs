/*
 * Confirms that a device echoed back a written value. Each parser stores the expected value and
 * compares it with the value read in place from the start of the response, returning Ok on a match
 * and an error otherwise. The one-type form compares whole TStruct values. The two-type form
 * reinterprets the written TStruct as TValue, compares only that leading TValue and puts both
 * values in its message.
 */
using DORNEVAN.Common;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Author.GlobalConf;

#nullable disable
namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;

internal readonly struct EnsureDataParser<TStruct>
    : IUserDataProcessor
    where TStruct : IEquatable<TStruct>
{
    private readonly TStruct input;

    public EnsureDataParser(TStruct input)
    {
        this.input = input;
    }

    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < Unsafe.SizeOf<TStruct>())
        {
            return new InvalidOperationException(
                "Insufficient length for input data to parse get/set response");
        }

        var outputFromBytes = Unsafe.As<byte, TStruct>(
            ref MemoryMarshal.GetReference(bytes));

        if (!outputFromBytes.Equals(this.input))
        {
            return new InvalidOperationException("Failed to write data to device");
        }

        return Result.Ok();
    }
}

internal readonly struct EnsureDataParser<TStruct, TValue>
    : IUserDataProcessor
    where TValue : IEquatable<TValue>
{
    private readonly TValue input;

    public EnsureDataParser(TStruct input)
    {
        // Reads the first sizeof(TValue) bytes of input as TValue, so Execute compares only that
        // leading portion of the struct.
        this.input = Unsafe.As<TStruct, TValue>(ref input);
    }

    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // The length check uses TStruct's size, so the response must be as long as the whole
        // written struct even though only TValue is compared.
        if (bytes.Length < Unsafe.SizeOf<TStruct>())
        {
            return new InvalidOperationException(
                "Insufficient length for input data to parse get/set response");
        }

        ref var outputRef = ref Unsafe.As<byte, TValue>(
            ref MemoryMarshal.GetReference(bytes));

        if (!outputRef.Equals(this.input))
        {
            return new InvalidOperationException(
                $"Actual [{outputRef}] and awaiting [{this.input}] values mismatch");
        }

        return Result.Ok();
    }
}
