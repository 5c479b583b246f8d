namespace DORNEVAN.Common;

/// <summary>
/// A count of references; DisposableExtensions keeps one per object under its own gate.
/// </summary>
public sealed class ReferenceCounter
{
    public int References { get; private set; }

    public void AddReference() => References++;

    public void RemoveReference() => References--;
}
