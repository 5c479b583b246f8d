namespace DORNEVAN.Common.Async;

/// <summary>
/// A boolean flag that threads set, reset and read atomically.
/// </summary>
public sealed class SafeFlag
{
    private int value;

    public SafeFlag(bool initialValue) => value = initialValue ? 1 : 0;

    public bool Value
    {
        get => Volatile.Read(ref this.value) != 0;
        set => Interlocked.Exchange(ref this.value, value ? 1 : 0);
    }

    public void Set() => Interlocked.Exchange(ref value, 1);

    public void Reset() => Interlocked.Exchange(ref value, 0);

    public static implicit operator bool(SafeFlag flag) => flag.Value;
}
