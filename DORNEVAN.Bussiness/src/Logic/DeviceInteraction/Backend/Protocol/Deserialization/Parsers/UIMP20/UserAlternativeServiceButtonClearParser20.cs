/*
 * Maps the first byte of a clear response for the user alternative service button, read as
 * CMD_STM_ID_BTNS, to a Result. Only CMD_BTNS_MODE_CLR succeeds. The ready, busy and inactive
 * modes share the fallback message, while unsupported, error and not-ready each get their own
 * exception type or message.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Deserialization.Parsers.UIMP20;

[StructLayout(LayoutKind.Auto)]
internal readonly struct UserAlternativeServiceButtonClearParser20
    : IUserDataProcessor
{
    public Result Execute(ReadOnlySpan<byte> bytes)
    {
        // An empty span fails before the mode byte is read; bytes after the first are ignored.
        if (bytes.Length < 1)
        {
            return new InvalidOperationException(
                "Insufficient length to get run command result");
        }

        // Because ready, busy and inactive return the same message as the default arm, a caller
        // cannot tell them apart from an unrecognised byte.
        return Unsafe.As<byte, CMD_STM_ID_BTNS>(
            ref MemoryMarshal.GetReference(bytes)) switch
        {
            CMD_STM_ID_BTNS.CMD_BTNS_MODE_READY
                or CMD_STM_ID_BTNS.CMD_BTNS_MODE_BUSY
                or CMD_STM_ID_BTNS.CMD_BTNS_MODE_INACTIVE => new InvalidOperationException("Unknow state of command"),

            CMD_STM_ID_BTNS.CMD_BTNS_MODE_UNSUPPORTED => new NotSupportedException(
                "User alternative service button traning command is not supported by device"),

            CMD_STM_ID_BTNS.CMD_BTNS_MODE_ERROR => new InvalidOperationException(
                "Error occured on executing user alternative service button training command"),

            CMD_STM_ID_BTNS.CMD_BTNS_MODE_NOT_RDY => new InvalidOperationException(
                "Unable to clear user alternative service button data. Device not ready."),

            CMD_STM_ID_BTNS.CMD_BTNS_MODE_CLR => Result.Ok(),

            _ => new InvalidOperationException("Unknow state of command"),
        };
    }
}
