namespace DORNEVAN.Mediator.Services.Logger;

/// <summary>
/// Holds the namespace that the business layer imports; nothing in it is called.
/// </summary>
internal static class LoggerNamespace
{
}
