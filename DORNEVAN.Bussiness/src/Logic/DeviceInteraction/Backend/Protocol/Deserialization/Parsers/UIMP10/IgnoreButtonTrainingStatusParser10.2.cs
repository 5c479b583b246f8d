/*
 * Checks the reply to an ignore button training status query by reading the first bytes as a TRG
 * value and mapping it to a Result.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct IgnoreButtonTrainingStatusParser10 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < sizeof(TRG))
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for ignore button training (stop) response; awaiting [{sizeof(TRG)}]");

            var result = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));

            // Both TRG_FALSE and TRG_TRUE count as a valid reply, so success only says that the
            // device answered, not whether training is running. Only TRG_ERROR is treated as
            // cancellation.
            return result switch
            {
                TRG.TRG_FALSE or TRG.TRG_TRUE => Result.Ok(),
                TRG.TRG_ERROR => new OperationCanceledException("Ignore button training has been cancelled on device"),
                _ => new InvalidOperationException("Unable to determinte status device after trying to stop ignore button training request")
            };
        }
    }
}
