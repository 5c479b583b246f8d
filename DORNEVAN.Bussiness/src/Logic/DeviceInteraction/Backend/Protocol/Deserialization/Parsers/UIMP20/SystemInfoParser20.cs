using System;
using DORNEVAN.Common;
using Author.GlobalConf;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

/// <summary>
/// Parser for responses on system info command;
/// valid only for protocol version `2.0`+
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal readonly struct SystemInfoParser20 : IUserDataProcessor<SystemInfoStatus>
{
    /// <summary>
    /// The first byte holds packed status bits. Application readiness is checked first, so a byte
    /// with both fields ready reports Application.
    /// </summary>
    public Result<SystemInfoStatus> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for system info response; awaiting [{1}]");
        }

        // Only byte 0 is mapped; any further bytes are ignored.
        ref var systemInfo = ref Unsafe.As<byte, SystemInfoStruct>(
            ref MemoryMarshal.GetReference(bytes));

        var bootloaderStatus = (TRG)systemInfo.BootloaderStatus;

        // mapping results for executable application
        if (systemInfo.ApplicationStatus == (byte)TRG.TRG_READY)
        {
            // An unrecognised application status falls through to the bootloader check instead of
            // failing here.
            return SystemInfoStatus.Application;
        }

        // mapping results for bootloader
        if (bootloaderStatus == TRG.TRG_READY)
        {
            return SystemInfoStatus.Bootloader;
        }

        // mapping any other results (unknown)
        return new InvalidOperationException(
            "Invalid status for application or/and bootloader");
    }
}
