/*
 * Turns a received frame into a Result. Status frames are told apart from data frames by their
 * identifier. For a status frame, the second payload byte selects a device error message. Frames
 * that are not status frames are treated as success.
 */
using DORNEVAN.Common;
using System;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal static class Status
{
    /// <summary>
    /// A frame whose Id is 0xFFFFFFFF is a status frame; payload byte 1 equal to 0 means success, 1
    /// to 5 name specific errors, and anything else gives "Unknown error".
    /// </summary>
    public static Result Translate(ref StmCanFrame frame)
    {
        var buffer = frame.BufferAsSpan;

        if (frame.Id != 0xFFFFFFFF)
        {
            return Result.Ok();
        }

        return buffer[1] switch
        {
            0x00 => Result.Ok(),
            0x01 => Result.InvalidOperation("Unknown device speed"),
            0x02 => Result.InvalidOperation("Internal device buffer overflow"),
            0x03 => Result.InvalidOperation("USB input buffer overflow"),
            0x04 => Result.InvalidOperation("Invalid CAN speed"),
            0x05 => Result.InvalidOperation("Unknown command for device"),
            _ => Result.InvalidOperation("Unknown error"),
        };
    }

    /// <summary>
    /// A frame whose Id is not 0xFF goes through adapter to build the value. For a status frame,
    /// any code outside 1 to 5, zero included, gives "Unknown error".
    /// </summary>
    public static Result<T> Translate<T>(ref StmCanFrame frame, Func<StmCanFrame, T> adapter)
    {
        var buffer = frame.BufferAsSpan;

        if (frame.Id != 0xFF)
        {
            return Result.Ok(adapter(frame));
        }

        return buffer[1] switch
        {
            0x01 => Result.InvalidOperation<T>("Unknown device speed"),
            0x02 => Result.InvalidOperation<T>("Internal device buffer overflow"),
            0x03 => Result.InvalidOperation<T>("USB input buffer overflow"),
            0x04 => Result.InvalidOperation<T>("Invalid CAN speed"),
            0x05 => Result.InvalidOperation<T>("Unknown command for device"),
            _ => Result.InvalidOperation<T>("Unknown error"),
        };
    }
}
