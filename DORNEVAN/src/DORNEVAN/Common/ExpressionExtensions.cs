/*
 * Turns property-selector lambdas such as x => x.Name into other forms: assignment lambdas,
 * compiled getter and setter delegates, and dotted path or name strings. ExtractMemberExpression
 * removes any number of unary wrappers (such as Convert) recursively to reach the member access.
 * The path, name and nesting checks remove only one such wrapper and throw ArgumentException for
 * other bodies. The getter and setter builders cast the body directly, so they need a bare
 * property access. Nothing is cached: every call rebuilds its tree, and the getter and setter
 * builders compile it each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace DORNEVAN.Common;

public static class ExpressionExtensions
{
    /// <summary>
    /// Rewrites x =&gt; x.Prop into (x, value) =&gt; x.Prop = value. It reuses the source lambda's
    /// own parameter so the member access still binds to it. It returns null when the body, after
    /// its unary nodes are removed, is not a member access.
    /// </summary>
    public static Expression<Action<TObject, TValue>> CreateAssignExpression<TObject, TValue>(
        this Expression<Func<TObject, TValue>> sourceExpression)
    {
        var sourceExpr = sourceExpression.Body.ExtractMemberExpression();
        if (sourceExpr == null)
        {
            return null;
        }

        var valueParameter = Expression.Parameter(typeof(TValue), "value");
        return Expression.Lambda<Action<TObject, TValue>>(
            Expression.Assign(
                sourceExpr,
                valueParameter),
            sourceExpression.Parameters[0],
            valueParameter);
    }

    /// <summary>
    /// Parameterless variant: () =&gt; obj.Field becomes value =&gt; obj.Field = value. The value
    /// parameter takes TObject, the selector's result type.
    /// </summary>
    public static Expression<Action<TObject>> CreateAssignExpression<TObject>(
        this Expression<Func<TObject>> sourceExpression)
    {
        var sourceExpr = sourceExpression.Body.ExtractMemberExpression();
        if (sourceExpr == null)
        {
            return null;
        }

        var valueParameter = Expression.Parameter(typeof(TObject), "value");
        return Expression.Lambda<Action<TObject>>(
            Expression.Assign(
                sourceExpr,
                valueParameter),
            valueParameter);
    }


    public static Action<TObject, TValue>
        CreateSetterExpression<TObject, TValue>(
            this Expression<Func<TObject, TValue>> sourceExpression)
    {
        // These are direct casts: a body wrapped in Convert throws InvalidCastException here, and
        // a field member throws at the PropertyInfo cast.
        var sourceExpr = (MemberExpression)sourceExpression.Body;
        PropertyInfo propertyInfo = (PropertyInfo)sourceExpr.Member;

        // Only the selector's last property is kept, and the delegate accesses it directly on this
        // new instance parameter rather than through any intermediate members.
        ParameterExpression instance =
            Expression.Parameter(typeof(TObject), "instance");

        ParameterExpression propertyValue =
            Expression.Parameter(typeof(TValue), "propertyValue");

        var lambdaExpression =
            Expression.Lambda<Action<TObject, TValue>>(
                Expression.Assign(
                    Expression.Property(instance, propertyInfo),
                    propertyValue
                ),
                instance,
                propertyValue
            );

        // Compiles on every call, so repeated calls pay the compilation cost each time.
        return lambdaExpression.Compile();
    }

    public static Func<TObject, TValue>
        CreateGetterExpression<TObject, TValue>(
            this Expression<Func<TObject, TValue>> sourceExpression)
    {
        // Same rule as the setter: the body must be a bare property access, with no Convert
        // wrapper.
        var sourceExpr = (MemberExpression)sourceExpression.Body;

        PropertyInfo propertyInfo = (PropertyInfo)sourceExpr.Member;
        ParameterExpression instance = Expression.Parameter(typeof(TObject), "instance");

        var lambdaExpression = Expression.Lambda<Func<TObject, TValue>>(
            Expression.Property(instance, propertyInfo),
            instance
        );

        return lambdaExpression.Compile();
    }


    /// <summary>
    ///     Gets the property path.
    /// </summary>
    public static string GetPropertyPath<TType, TProperty>(
        this Expression<Func<TType, TProperty>> propertySelector)
    {
        // Accepts a direct member access or one wrapped in a single UnaryExpression, e.g. a
        // value-type property converted to object. Anything else throws.
        var member = propertySelector.Body as MemberExpression;

        if (member == null)
        {
            var operand = propertySelector.Body as UnaryExpression;
            if (operand == null)
            {
                throw new ArgumentException("propertySelector");
            }

            member = operand.Operand as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("propertySelector");
            }
        }

        var path = new LinkedList<string>();

        // Walks from the outermost member inward, putting each name in front, so x =>
        // x.Order.Customer.Name yields "Order.Customer.Name". The loop stops when the inner
        // expression is not a member access, so the parameter itself is left out.
        while (member != null)
        {
            path.AddFirst(member.Member.Name);
            member = member.Expression as MemberExpression;
        }

        return string.Join(".", path);
    }

    /// <summary>
    ///     Gets the name of the property.
    /// </summary>
    public static string GetPropertyName<TType, TProperty>(
        this Expression<Func<TType, TProperty>> propertySelector)
    {
        var member = propertySelector.Body as MemberExpression;

        if (member == null)
        {
            var operand = propertySelector.Body as UnaryExpression;
            if (operand == null)
            {
                throw new ArgumentException("propertySelector");
            }

            member = operand.Operand as MemberExpression;
            if (member == null)
            {
                throw new ArgumentException("propertySelector");
            }
        }

        // Only the last member: x => x.Order.Customer.Name returns "Name".
        return member.Member.Name;
    }


    /// <summary>
    /// True when the member is accessed on something other than the lambda parameter: x =&gt; x.A.B
    /// is nested, x =&gt; x.A is not. Throws when the body is neither a member access nor a unary
    /// node wrapping one.
    /// </summary>
    public static bool IsNestedPropertyPath<TSubject, TProperty>(
        this Expression<Func<TSubject, TProperty>> propertySelector)
    {
        if (propertySelector.Body is MemberExpression memberExpression)
        {
            return !(memberExpression.Expression is ParameterExpression);
        }

        if (propertySelector.Body is UnaryExpression { Operand: MemberExpression operand })
        {
            return !(operand.Expression is ParameterExpression);
        }

        throw new ArgumentException();
    }

    /// <summary>
    /// Returns null for null input or when the innermost node is not a member access. The
    /// CreateAssignExpression overloads pass that null on as their result.
    /// </summary>
    public static MemberExpression ExtractMemberExpression(this Expression expression)
    {
        if (expression == null)
        {
            return null;
        }

        if (expression is UnaryExpression unaryExpression)
        {
            return ExtractMemberExpression(unaryExpression.Operand);
        }

        if (expression is MemberExpression memberExpression)
        {
            return memberExpression;
        }

        return null;
    }
}
