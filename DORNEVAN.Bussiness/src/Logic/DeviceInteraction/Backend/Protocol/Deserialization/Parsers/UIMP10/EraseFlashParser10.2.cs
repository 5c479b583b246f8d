/*
 * Turns the status reply to an erase-flash request into a Result by reading the first bytes as a
 * TRG value and mapping each known code to success or to a specific exception type.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct EraseFlashParser10 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(TRG))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for erase flash response; awaiting [{sizeof(TRG)}]");

            var result = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));

            // TRG_TRUE is success. TRG_FALSE becomes NotSupportedException, so callers can tell a
            // request that may not be fulfilled now from the hard failure TRG_ERROR, and any other
            // value is reported as an unknown status.
            return result switch
            {
                TRG.TRG_TRUE => Result.Ok(),
                TRG.TRG_FALSE => new NotSupportedException("Unable to erase flash on device; request may not be fulfilled now"),
                TRG.TRG_ERROR => new InvalidOperationException("Unable to erase flash on device"),
                _ => new InvalidOperationException("Unable to determinte status device after erase flash request")
            };
        }
    }
}
