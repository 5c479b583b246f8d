using Cysharp.Text;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Common.Logging;

/// <summary>
/// Logging with composite formats ("{0}") over Microsoft.Extensions.Logging. The message is formatted
/// (without boxing, by ZString) only when the level is enabled.
/// </summary>
public static class ZeroLoggerExtensions
{
    /// <summary>
    /// Write does not check the level itself, so every caller tests IsEnabled first. The text
    /// arrives already formatted as the state, and the formatter returns it unchanged. Providers
    /// therefore get no message template and the default event id. The static lambda captures
    /// nothing, so no closure is allocated per call.
    /// </summary>
    private static void Write(ILogger logger, LogLevel level, Exception? exception, string message) =>
        logger.Log(level, default, message, exception, static (state, _) => state);

    /// <summary>
    /// The message is written as is. Braces in it are not read as placeholders, because it never
    /// goes through a template.
    /// </summary>
    public static void ZeroLogTrace(this ILogger logger, string message)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, null, message);
    }

    /// <summary>
    /// The level check runs before ZString.Format, so a disabled level costs no string building.
    /// For example, ZeroLogTrace("took {0} ms", 12) produces "took 12 ms" only when Trace is
    /// enabled.
    /// </summary>
    public static void ZeroLogTrace<T1>(this ILogger logger, string format, T1 arg1)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, null, ZString.Format(format, arg1));
    }

    public static void ZeroLogTrace<T1, T2>(this ILogger logger, string format, T1 arg1, T2 arg2)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, null, ZString.Format(format, arg1, arg2));
    }

    public static void ZeroLogTrace<T1, T2, T3>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, null, ZString.Format(format, arg1, arg2, arg3));
    }

    public static void ZeroLogTrace<T1, T2, T3, T4>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, null, ZString.Format(format, arg1, arg2, arg3, arg4));
    }

    public static void ZeroLogTrace<T1, T2, T3, T4, T5>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, null, ZString.Format(format, arg1, arg2, arg3, arg4, arg5));
    }

    /// <summary>
    /// The exception reaches the provider as its own argument rather than as part of the text.
    /// Passing null logs the message alone, the same as the message-only overload.
    /// </summary>
    public static void ZeroLogTrace(this ILogger logger, Exception? exception, string message)
    {
        if (logger.IsEnabled(LogLevel.Trace)) Write(logger, LogLevel.Trace, exception, message);
    }

    public static void ZeroLogDebug(this ILogger logger, string message)
    {
        if (logger.IsEnabled(LogLevel.Debug)) Write(logger, LogLevel.Debug, null, message);
    }

    public static void ZeroLogDebug<T1>(this ILogger logger, string format, T1 arg1)
    {
        if (logger.IsEnabled(LogLevel.Debug)) Write(logger, LogLevel.Debug, null, ZString.Format(format, arg1));
    }

    public static void ZeroLogDebug<T1, T2>(this ILogger logger, string format, T1 arg1, T2 arg2)
    {
        if (logger.IsEnabled(LogLevel.Debug)) Write(logger, LogLevel.Debug, null, ZString.Format(format, arg1, arg2));
    }

    public static void ZeroLogDebug<T1, T2, T3>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3)
    {
        if (logger.IsEnabled(LogLevel.Debug)) Write(logger, LogLevel.Debug, null, ZString.Format(format, arg1, arg2, arg3));
    }

    public static void ZeroLogDebug<T1, T2, T3, T4>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3, T4 arg4)
    {
        if (logger.IsEnabled(LogLevel.Debug)) Write(logger, LogLevel.Debug, null, ZString.Format(format, arg1, arg2, arg3, arg4));
    }

    public static void ZeroLogInformation(this ILogger logger, string message)
    {
        if (logger.IsEnabled(LogLevel.Information)) Write(logger, LogLevel.Information, null, message);
    }

    public static void ZeroLogInformation<T1>(this ILogger logger, string format, T1 arg1)
    {
        if (logger.IsEnabled(LogLevel.Information)) Write(logger, LogLevel.Information, null, ZString.Format(format, arg1));
    }

    public static void ZeroLogInformation<T1, T2>(this ILogger logger, string format, T1 arg1, T2 arg2)
    {
        if (logger.IsEnabled(LogLevel.Information)) Write(logger, LogLevel.Information, null, ZString.Format(format, arg1, arg2));
    }

    public static void ZeroLogInformation<T1, T2, T3>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3)
    {
        if (logger.IsEnabled(LogLevel.Information)) Write(logger, LogLevel.Information, null, ZString.Format(format, arg1, arg2, arg3));
    }

    public static void ZeroLogError(this ILogger logger, string message)
    {
        if (logger.IsEnabled(LogLevel.Error)) Write(logger, LogLevel.Error, null, message);
    }

    public static void ZeroLogError<T1>(this ILogger logger, string format, T1 arg1)
    {
        if (logger.IsEnabled(LogLevel.Error)) Write(logger, LogLevel.Error, null, ZString.Format(format, arg1));
    }

    public static void ZeroLogError<T1, T2>(this ILogger logger, string format, T1 arg1, T2 arg2)
    {
        if (logger.IsEnabled(LogLevel.Error)) Write(logger, LogLevel.Error, null, ZString.Format(format, arg1, arg2));
    }

    public static void ZeroLogError<T1, T2, T3>(this ILogger logger, string format, T1 arg1, T2 arg2, T3 arg3)
    {
        if (logger.IsEnabled(LogLevel.Error)) Write(logger, LogLevel.Error, null, ZString.Format(format, arg1, arg2, arg3));
    }

    /// <summary>
    /// This is the only way to attach an exception at Error level. The formatted Error overloads
    /// always pass null.
    /// </summary>
    public static void ZeroLogError(this ILogger logger, Exception? exception, string message)
    {
        if (logger.IsEnabled(LogLevel.Error)) Write(logger, LogLevel.Error, exception, message);
    }
}
