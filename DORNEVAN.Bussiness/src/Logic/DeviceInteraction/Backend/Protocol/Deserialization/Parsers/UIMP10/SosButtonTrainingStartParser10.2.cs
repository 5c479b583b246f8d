/*
 * Converts the reply to a start SOS button training request into a Result by reading the first
 * bytes as a TRG value.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct SosButtonTrainingStartParser10 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(TRG))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for sos button training (start) response; awaiting [{sizeof(TRG)}]");

            var result = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));

            // TRG_TRUE is success. TRG_FALSE means the request may not be fulfilled now and
            // becomes NotSupportedException, TRG_ERROR becomes OperationCanceledException, and any
            // other value gives InvalidOperationException.
            return result switch
            {
                TRG.TRG_TRUE => Result.Ok(),
                TRG.TRG_FALSE => new NotSupportedException("Unable to start SOS button training on device; request may not be fulfilled now"),
                TRG.TRG_ERROR => new OperationCanceledException("Unable to start SOS button training on device"),
                _ => new InvalidOperationException("Unable to determinte status device after trying to start SOS button training request")
            };
        }
    }
}
