/*
 * Holds the outcome of an ignore-mode start as an enum status plus an integer timeout. The
 * extensions answer "activation done" and "deactivation done" for each status type. The
 * Details.IgnoreModeStartStatus overloads test ActivationDone and DeactivationDone. The CMD_STATUS
 * overloads map IGNITION_STATUS_ON to activation and IGNITION_STATUS_OFF to deactivation.
 */
using System;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Responses;

public class IgnoreModeStartResult<T> where T: Enum
{
    public T Result { get; }
    public Int32 Timeout { get; }

    public IgnoreModeStartResult(T result, Int32 timeout)
    {
        Result = result;
        Timeout = timeout;
    }
}

public static class IgnoreModeStartResultExtensions
{
    public static Boolean IsActivationDone(this IgnoreModeStartResult<Details.IgnoreModeStartStatus> self)
    {
        if (self is null)
            throw new NullReferenceException();

        return self.Result == Details.IgnoreModeStartStatus.ActivationDone;
    }

    public static Boolean IsActivationDone(this IgnoreModeStartResult<CMD_STATUS> self)
    {
        if (self is null)
            throw new NullReferenceException();

        // Any other CMD_STATUS value makes both the activation and deactivation checks false.
        return self.Result == CMD_STATUS.IGNITION_STATUS_ON;
    }

    public static Boolean IsDeactivationDone(this IgnoreModeStartResult<Details.IgnoreModeStartStatus> self)
    {
        if (self is null)
            throw new NullReferenceException();

        return self.Result == Details.IgnoreModeStartStatus.DeactivationDone;
    }

    public static Boolean IsDeactivationDone(this IgnoreModeStartResult<CMD_STATUS> self)
    {
        if (self is null)
            throw new NullReferenceException();

        return self.Result == CMD_STATUS.IGNITION_STATUS_OFF;
    }
}
