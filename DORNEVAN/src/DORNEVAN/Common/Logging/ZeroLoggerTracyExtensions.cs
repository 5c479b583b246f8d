using Microsoft.Extensions.Logging;

namespace DORNEVAN.Common.Logging;

public static class ZeroLoggerTracyExtensions
{
    /// <summary>
    /// Full tracing: every level down to Trace, also written to the debugger output.
    /// </summary>
    public static ILoggingBuilder AddZeroLoggerTracy(this ILoggingBuilder builder) =>
        builder.SetMinimumLevel(LogLevel.Trace).AddDebug();
}
