/*
 * Extracts the build date of STM firmware from a reply whose first byte names the firmware type
 * and whose remaining bytes are parsed by STMFirmwareDateVersion.TryFromData.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using IglaLib;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct STMRevisionParser10 : IUserDataProcessor<DateTime>
    {
        public Result<DateTime> Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < 5)
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for STM version (Date) response; awaiting [5]");

            // The first byte is viewed as FwVersionGenericEnum<byte> and compared directly with
            // FW_VERSION values; only the bootloader and application types are accepted.
            var type = Unsafe.As<byte, FwVersionGenericEnum<byte>>(ref MemoryMarshal.GetReference(bytes));

            if (type != Author.GlobalConf.FW_VERSION.FW_VERSION_BOOTLOADER && type != Author.GlobalConf.FW_VERSION.FW_VERSION_APPL)
                return new InvalidOperationException("Invalid firmware type to check firmare version for STM");

            // The bytes after the type byte go to TryFromData with true as the second argument,
            // and a false return becomes InvalidOperationException.
            if (!STMFirmwareDateVersion.TryFromData(bytes.Slice(1), true, out var version))
                return new InvalidOperationException("Unable to parse STM firmware (date) version");

            return version.Date;
        }
    }
}
