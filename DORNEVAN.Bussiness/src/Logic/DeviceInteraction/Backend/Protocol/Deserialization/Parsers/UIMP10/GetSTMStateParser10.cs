/*
 * Turns a two-byte STM state response into a SystemInfoStatus. Byte 0 is read as the bootloader
 * TRG status and byte 1 as the application status. The result is value 1 when the bootloader
 * reports TRG_READY and value 0 for any other bootloader byte.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10;

[StructLayout(LayoutKind.Auto)]
internal readonly struct GetSTMStateParser10
    : IUserDataProcessor<SystemInfoStatus>
{
    public Result<SystemInfoStatus> Execute(ReadOnlySpan<byte> bytes)
    {
        if (bytes.Length < 2)
        {
            return new InvalidOperationException(
                $"Insufficient length [{bytes.Length}] for STM state response; awaiting [{2}]");
        }

        ref var byteRef = ref MemoryMarshal.GetReference(bytes);

        // parse raw bootloader status
        var bootloaderStatus = Unsafe.As<byte, TRG>(ref byteRef);

        // parse raw application status
        var applicationStatus = Unsafe.As<byte, TRG>(
            ref Unsafe.Add<byte>(ref byteRef, elementOffset: 1));

        return (SystemInfoStatus)(bootloaderStatus == TRG.TRG_READY ? 1 : 0);
    }
}
