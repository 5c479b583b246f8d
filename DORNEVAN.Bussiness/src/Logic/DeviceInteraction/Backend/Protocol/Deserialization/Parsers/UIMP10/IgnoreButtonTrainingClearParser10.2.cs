/*
 * Converts the reply to a request that clears ignore button training into a Result by reading the
 * first bytes as a TRG value.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct IgnoreButtonTrainingClearParser10 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            // Unsafe.SizeOf<TRG>() equals the width of the enum's underlying type, so that is the
            // minimum reply length.
            if (bytes.Length < Unsafe.SizeOf<TRG>())
                return new InvalidOperationException($"Insufficient length [{bytes.Length}] for ignore button training (clear) response; awaiting [{Unsafe.SizeOf<TRG>()}]");

            var result = Unsafe.As<byte, TRG>(ref MemoryMarshal.GetReference(bytes));

            // TRG_ERROR means the device cancelled the clear and becomes
            // OperationCanceledException, TRG_FALSE becomes NotSupportedException, and values
            // outside the named ones give InvalidOperationException.
            return result switch
            {
                TRG.TRG_TRUE => Result.Ok(),
                TRG.TRG_ERROR => new OperationCanceledException("Ignore button clearing has been cancelled on device"),
                TRG.TRG_FALSE => new NotSupportedException("Unable to clean ignore button on device; request may not be fulfilled now"),
                _ => new InvalidOperationException("Unable to determinte status device after trying to clean ignore button training request")
            };
        }
    }
}
