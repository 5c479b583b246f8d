using Cysharp.Text;

namespace DORNEVAN.Common.Text;

/// <summary>
/// Composite formatting without boxing the arguments, backed by ZString.
/// </summary>
public static class ZeroString
{
    public static string Format<T1>(string format, T1 arg1) => ZString.Format(format, arg1);

    public static string Format<T1, T2>(string format, T1 arg1, T2 arg2) => ZString.Format(format, arg1, arg2);

    public static string Format<T1, T2, T3>(string format, T1 arg1, T2 arg2, T3 arg3) => ZString.Format(format, arg1, arg2, arg3);
}
