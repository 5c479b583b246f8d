namespace DORNEVAN.Common;

/// <summary>
/// conversion extensions
/// </summary>
public static class ConversionExtensions
{
    /// <summary>
    /// convert exact type for bind/inserting database
    /// </summary>
    /// <param name="value">target value</param>
    /// <param name="t">type</param>
    /// <returns>converted value</returns>
    public static object Convert(this object? value, Type t)
    {
        // ChangeType cannot target Nullable<T>, so the underlying type is used instead. A null
        // value for a nullable target returns null, and ("42", typeof(int?)) gives a boxed 42.
        var underlyingType = Nullable.GetUnderlyingType(t);
        if (underlyingType != null && value == null)
        {
            return null!;
        }

        var targetType = underlyingType ?? t;
        // The value must implement IConvertible unless it already has the target type. A null
        // value for a non-nullable value type throws InvalidCastException.
        return System.Convert.ChangeType(value, targetType);
    }

    /// <summary>
    /// convert exact type for bind/inserting database
    /// </summary>
    /// <typeparam name="T">type</typeparam>
    /// <param name="value">target value</param>
    /// <returns>converted value</returns>
    ///<exception cref="InvalidCastException">unsupported cast or numeric overflow.</exception>
    ///<exception cref="OverflowException">unsupported cast or numeric overflow.</exception>
    ///<exception cref="ArgumentException">unsupported cast or numeric overflow.</exception>
    public static T Convert<T>(this object? value)
        => (T)value.Convert(typeof(T));

    /// <summary>
    /// Checks for numeric type
    /// </summary>
    /// <param name="type">target type for checking</param>
    /// <returns>is type numeric</returns>
    public static bool IsNumericType(this Type type)
    {
        // An enum reports the type code of its underlying integer type, so enums count as numeric.
        // Char, Boolean and DateTime do not.
        var t = Type.GetTypeCode(type);
        switch (t)
        {
            case TypeCode.Byte:
            case TypeCode.SByte:
            case TypeCode.UInt16:
            case TypeCode.UInt32:
            case TypeCode.UInt64:
            case TypeCode.Int16:
            case TypeCode.Int32:
            case TypeCode.Int64:
            case TypeCode.Single:
            case TypeCode.Double:
            case TypeCode.Decimal:
                return true;
            // Nullable<T> reports TypeCode.Object, so it is unwrapped and its underlying type is
            // checked. Other Object types, such as BigInteger, are not numeric.
            case TypeCode.Object:
                if (type.IsGenericType
                    && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    var underlyingType = Nullable.GetUnderlyingType(type);
                    return IsNumericType(underlyingType!);
                }
                return false;
        }
        return false;
    }
    /// <summary>
    /// Checks for string type
    /// </summary>
    /// <param name="type">target type for checking</param>
    /// <returns>is type string</returns>
    public static bool IsStringType(this Type type)
    {
        if (type.IsGenericType
            && type.GetGenericTypeDefinition() == typeof(Nullable<>))
        {
            var underlyingType = Nullable.GetUnderlyingType(type);
            return IsStringType(underlyingType!);
        }
        return type == typeof(string);
    }
}
