/*
 * Hands out two shared boxed bools so boxing a bool allocates nothing.
 */
namespace DORNEVAN.Common;

public static class BooleanBoxes
{
    public static readonly object TrueBox = true;
    public static readonly object FalseBox = false;

    public static object Box(bool value)
    {
        return value ? TrueBox : FalseBox;
    }
}
