namespace DORNEVAN.Mediator;

/// <summary>
/// A type that builds its own instances; the TryAdd*FromFactory registrations call Factory.
/// </summary>
/// <typeparam name="T">The type built.</typeparam>
public interface IFactoryMethod<T>
{
    static abstract T Factory();
}
