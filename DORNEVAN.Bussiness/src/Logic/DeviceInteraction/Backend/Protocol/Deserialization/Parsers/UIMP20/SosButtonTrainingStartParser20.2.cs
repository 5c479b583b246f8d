/*
 * Maps the CMD_STATUS reply to a start SOS button training command onto a Result, with a separate
 * exception type for unsupported commands.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20
{
    [StructLayout(LayoutKind.Auto)]
    internal readonly struct SosButtonTrainingStartParser20 : IUserDataProcessor
    {
        public Result Execute(ReadOnlySpan<byte> bytes)
        {
            if (bytes.Length < Unsafe.SizeOf<CMD_STATUS>())
                return new InvalidOperationException("Insufficient length to get run command result");

            var state = Unsafe.As<byte, CMD_STATUS>(ref MemoryMarshal.GetReference(bytes));

            // Only CMD_STATUS_SUCCESS passes here, and CMD_STATUS_APPL counts as a failure, unlike
            // the reset and write-flash parsers, which accept it. NOT_SUPPORTED gives
            // NotSupportedException, and every other value gives InvalidOperationException.
            return state switch
            {
                CMD_STATUS.CMD_STATUS_APPL => new InvalidOperationException("Unable to start SOS button training on device"),
                CMD_STATUS.CMD_STATUS_SUCCESS => Result.Ok(),
                CMD_STATUS.CMD_STATUS_NOT_SUPPORTED => new NotSupportedException("SOS button traning command is not supported by device"),
                CMD_STATUS.CMD_STATUS_DEVICE_ERROR => new InvalidOperationException("Error occured on executing SOS button training command"),
                _ => new InvalidOperationException("Unknow state of SOS button training command"),
            };
        }
    }
}
