/*
 * Converts the reply to a stop ignore button training request into a Result by reading the first
 * bytes as a TRG value.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct IgnoreButtonTrainingStopParser10 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(TRG))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for ignore button training (stop) response; awaiting [{sizeof(TRG)}]");

            var result = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));

            // In this mapping TRG_ERROR is the success case. TRG_TRUE is reported as training
            // still running and becomes OperationCanceledException, TRG_FALSE becomes
            // NotSupportedException, and any other value is an unknown status.
            return result switch
            {
                TRG.TRG_ERROR => Result.Ok(),
                TRG.TRG_FALSE => new NotSupportedException("Unable to stop ignore button training on device; request may not be fulfilled now"),
                TRG.TRG_TRUE => new OperationCanceledException("Unable to stop ignore button training on device; still running on device"),
                _ => new InvalidOperationException("Unable to determinte status device after trying to stop ignore button training request")
            };
        }
    }
}
