/*
 * Converts the reply to a request that switches the device into its bootloader into a Result by
 * reading the first bytes as a TRG value.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    /// <summary>
    /// The struct has no fields, so LayoutKind.Auto does not affect how the reply bytes are read.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct JumpToBootloaderParser20 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(TRG))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{sizeof(TRG)}]");

            var result = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));

            // TRG_TRUE is success. TRG_FALSE becomes NotSupportedException as a request that may
            // not be fulfilled now, TRG_ERROR is a hard failure, and unknown values report an
            // undetermined status.
            return result switch
            {
                TRG.TRG_TRUE => Result.Ok(),
                TRG.TRG_FALSE => new NotSupportedException("Unable to switch device bootloatder state; request may not be fulfilled now"),
                TRG.TRG_ERROR => new InvalidOperationException("Unable to switch device to bootloader state"),
                _ => new InvalidOperationException("Unable to determinte status device after bootloade switch request")
            };
        }
    }
}
