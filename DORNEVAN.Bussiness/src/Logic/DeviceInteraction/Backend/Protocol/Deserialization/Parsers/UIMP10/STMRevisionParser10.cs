/*
 * Extracts the STM firmware build date from a revision response. Byte 0 must be the application or
 * bootloader firmware type, and the remaining bytes go to STMFirmwareDateVersion.TryFromData,
 * whose Date becomes the result.
 */
using System;
using System.Buffers.Binary;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.Generic;
using DORNEVAN.Common;
using Author.GlobalConf;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

/// <summary>
/// Parser for responses on STM revision command;
/// valid only for protocol version `1.0`+
/// </summary>
internal readonly struct STMRevisionParser10
    : IUserDataProcessor<DateTime>
{
    public Result<DateTime> Execute(ReadOnlySpan<byte> bytes)
    {
        // Five bytes covers the type byte plus four bytes of date data; TryFromData can still
        // reject that slice.
        if (bytes.Length < 5)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for STM version (Date) response; awaiting [{5}]");
        }

        // validate data type field
        var dataTypeField = System.Runtime.CompilerServices.Unsafe.As<
            byte, FwVersionGenericEnum<byte>>(
                ref System.Runtime.InteropServices.MemoryMarshal.GetReference(bytes));
        // Any other type byte fails before the date is parsed, so a response for a different
        // firmware kind never yields a date.
        if ((dataTypeField != (FwVersionGenericEnum<byte>)FW_VERSION.FW_TYPE_APP) &&
            (dataTypeField != (FwVersionGenericEnum<byte>)FW_VERSION.FW_TYPE_BOOT))
        {
            return new InvalidOperationException(
                $"Invalid firmware type to check firmare version for STM");
        }

        if (!STMFirmwareDateVersion.TryFromData(bytes.Slice(1), true, out var dateVersion))
        {
            return new InvalidOperationException(
                $"Unable to parse STM firmware (date) version");
        }

        return dateVersion.Date;
    }
}
