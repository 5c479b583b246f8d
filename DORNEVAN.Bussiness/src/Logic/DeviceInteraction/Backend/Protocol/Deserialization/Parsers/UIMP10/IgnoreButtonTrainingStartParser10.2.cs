/*
 * Reads an IgnoreModeStartResult<TRG> reply to a start-training command and returns its Timeout as
 * an int when the result code does not signal a failure.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP10
{
    internal readonly struct IgnoreButtonTrainingStartParser10 : IUserDataProcessor<int>
    {
        public Result<int> Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < Unsafe.SizeOf<IgnoreModeStartResult<TRG>>())
                return new InvalidOperationException("Insufficient length to get run command result");

            // The struct is viewed in place over the span, so its layout must match the reply
            // bytes exactly.
            ref var result = ref Unsafe.As<byte, IgnoreModeStartResult<TRG>>(ref MemoryMarshal.GetReference(bytes));
            var resultCode = result.Result;

            if (resultCode == TRG.TRG_FALSE)
                return new NotSupportedException("Ignore button traning command is not supported by device");

            if (resultCode == TRG.TRG_FAIL)
                return new InvalidOperationException("Error occured on executing ignore button traning command");

            if (resultCode == TRG.TRG_ERROR)
                return new OperationCanceledException("Unable to start ignore button training on device");

            // Every code other than TRG_FALSE, TRG_FAIL and TRG_ERROR counts as success, including
            // values outside the named ones, and the timeout is then returned.
            return (int)result.Timeout;
        }
    }
}
