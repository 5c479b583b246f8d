namespace DORNEVAN.Bussiness;

/// <summary>
/// Marks an enum member that is no value of its own (such as a count) and is left out of the
/// enum's name and value lists.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class SkipEnumAttribute : Attribute
{
}
