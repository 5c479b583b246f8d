/*
 * Caches delegates built from property selector expressions per TType, so each key string triggers
 * at most one Compile or setter build and later lookups reuse the stored delegate. Getters and
 * setters sit in two static dictionaries, each guarded by its own lock, and every lookup also
 * returns the key string through its out parameter.
 */
using System.Linq.Expressions;

namespace DORNEVAN.Common;

public static class AccessorCache<TType>
{
    /// <summary>
    /// Keyed only by the string taken from the selector and shared by LookupGetter and
    /// LookupNestedGet; the stored delegate is cast back to the caller's Func type on return.
    /// </summary>
    private static readonly Dictionary<string, Delegate> gettersCache = new Dictionary<string, Delegate>();
    private static readonly Dictionary<string, Delegate> settersCache = new Dictionary<string, Delegate>();


    public static Func<TType, TProperty> LookupGetter<TProperty>(Expression<Func<TType, TProperty>> selector, out string propertyName)
    {
        propertyName = selector.GetPropertyName();
        Delegate? func;
        lock (gettersCache)
        {
            if (!gettersCache.TryGetValue(propertyName, out func))
            {
                func = selector.Compile();
                gettersCache.Add(propertyName, func);
            }
        }

        return (Func<TType, TProperty>) func;
    }

    public static Func<TType, TProperty> LookupNestedGet<TProperty>(Expression<Func<TType, TProperty>> selector, out string propertyName)
    {
        propertyName = selector.GetPropertyPath();
        Delegate? func;
        lock (gettersCache)
        {
            if (!gettersCache.TryGetValue(propertyName, out func))
            {
                func = selector.Compile();
                gettersCache.Add(propertyName, func);
            }
        }

        return (Func<TType, TProperty>) func;
    }

    public static Action<TType, TProperty> LookupSetter<TProperty>(Expression<Func<TType, TProperty>> selector, out string propertyName)
    {
        propertyName = selector.GetPropertyName();
        Delegate? func;
        lock (settersCache)
        {
            if (!settersCache.TryGetValue(propertyName, out func))
            {
                func = selector.CreateSetterExpression();
                settersCache.Add(propertyName, func);
            }
        }

        return (Action<TType, TProperty>) func;
    }
}
