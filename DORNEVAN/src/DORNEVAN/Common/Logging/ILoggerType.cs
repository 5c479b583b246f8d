using Microsoft.Extensions.Logging;

namespace DORNEVAN.Common.Logging;

/// <summary>
/// A logger handed to a component as its own type.
/// </summary>
public interface ILoggerType : ILogger;
