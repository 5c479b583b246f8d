/*
 * Turns device status frames into Result values. A frame is treated as a status frame by its Id,
 * and the second buffer byte then selects the outcome. Known codes map to fixed InvalidOperation
 * messages, and any other code maps to Unknown error. Frames with any other Id count as success;
 * the generic overload then passes them to the adapter to build the value.
 */
using DORNEVAN.Common;
using System;

namespace DORNEVAN.Transport.Can.CanProg.Internal;

internal static class Status
{
    public static Result Translate(ref StmCanFrame frame)
    {
        var span = frame.BufferAsSpan;
        if (frame.Id == uint.MaxValue)
        {
            // The buffer must hold at least two bytes. Code 0 is the only success here; for
            // example, a byte of 4 gives Invalid CAN speed.
            return span[1] switch
            {
                0 => Result.Ok(),
                1 => Result.InvalidOperation("Unknown device speed"),
                2 => Result.InvalidOperation("Internal device buffer overflow"),
                3 => Result.InvalidOperation("USB input buffer overflow"),
                4 => Result.InvalidOperation("Invalid CAN speed"),
                5 => Result.InvalidOperation("Unknown command for device"),
                _ => Result.InvalidOperation("Unknown error"),
            };
        }

        return Result.Ok();
    }

    public static Result<T> Translate<T>(ref StmCanFrame frame, Func<StmCanFrame, T> adapter)
    {
        var span = frame.BufferAsSpan;
        if (frame.Id == 0xFF)
        {
            return span[1] switch
            {
                1 => Result.InvalidOperation<T>("Unknown device speed"),
                2 => Result.InvalidOperation<T>("Internal device buffer overflow"),
                3 => Result.InvalidOperation<T>("USB input buffer overflow"),
                4 => Result.InvalidOperation<T>("Invalid CAN speed"),
                5 => Result.InvalidOperation<T>("Unknown command for device"),
                _ => Result.InvalidOperation<T>("Unknown error"),
            };
        }

        // The adapter runs only for non-status frames, and its return value becomes the Ok
        // payload.
        return Result.Ok<T>(adapter(frame));
    }
}
