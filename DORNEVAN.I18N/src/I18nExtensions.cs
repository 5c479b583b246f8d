namespace DORNEVAN.I18N;

using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq.Expressions;
using System.Reactive.Linq;
using DORNEVAN.Common;

public static class I18nExtensions
{
    /// <summary>
    /// Keyed by declaring type and member name, not by culture source, so later calls get the
    /// observable built from the first caller's culture stream.
    /// </summary>
    private static ConcurrentDictionary<string, IObservable<string>> cachedLocalizables = new();

    /// <summary>
    /// Converts expression to a localized string based on the given culture info.
    /// <para>Usage: <c>SomeResource</c>SomeResource.Culture.I18n(() => <c>SomeResource</c>.SomeText)</para>
    /// </summary>
    /// <exception cref="ArgumentNullException"> On null values of expr</exception>
    /// <exception cref="InvalidOperationException">if there is not resource manager associated with the given type</exception>
    public static string I18n(this CultureInfo info, Expression<Func<string>> expr)
    {
        if (expr is null)
        {
            throw new ArgumentNullException(nameof(expr));
        }

        // A conversion wraps the member access in a UnaryExpression. Any body that is neither form
        // fails the cast with InvalidCastException.
        var body = (expr.Body as UnaryExpression)?.Operand as MemberExpression ?? (MemberExpression)expr.Body;
        var member = body.Member;

        // The reflected type is the key into the resource map, so the lambda must name a
        // registered resource class directly.
        var declaringType = member.ReflectedType!;
        // The property name doubles as the resource key, matching how the generated getters look
        // strings up.
        var propertyName = member.Name;

        var resManager = DynamicResourceResolving.GetStaticResourceManagerFromResourceType(declaringType);

        if (resManager is not null)
        {
            return DynamicResourceResolving.GetLocalizedStringUsingCulture(resManager, propertyName, info);
        }

        throw new InvalidOperationException($"There is not resource manager associated with {declaringType}");
    }

    /// <summary>
    /// Converts observable culture info to an observable of the given expression.
    /// <para>Usage: <c>CultureService.CurrentCultureInfo.ObserveI18n(() => <c>CommonResources</c>.HelloWorld)</c></para>
    /// </summary>
    /// <exception cref="ArgumentNullException"> On null values of cultureObservable or expr</exception>
    /// <exception cref="InvalidOperationException">if there is not resource manager associated with the given type</exception>
    public static IObservable<string> ObserveI18n(this IObservable<CultureInfo> cultureObservable, Expression<Func<string>> expr)
    {
        if (expr is null)
        {
            throw new ArgumentNullException(nameof(expr));
        }

        var body = (expr.Body as UnaryExpression)?.Operand as MemberExpression ?? (MemberExpression)expr.Body;
        var member = body.Member;

        var declaringType = member.ReflectedType!;
        var propertyName = member.Name;

        var fullName = $"{declaringType}.{propertyName}";

        // Two threads can both miss here and build separate observables; TryAdd keeps the first,
        // but each caller gets the one it built.
        if (cachedLocalizables.TryGetValue(fullName, out var cached))
        {
            return cached;
        }

        // Resolved once; the manager is captured for every later culture change.
        var resManager = DynamicResourceResolving.GetStaticResourceManagerFromResourceType(declaringType) ?? throw new InvalidOperationException($"There is not resource manager associated with {declaringType}");

        // StartWith reads the culture at each subscription, and the culture
        // stream may then emit its own current value; subscribers can see the text twice.
        var localizable = Observable.Defer(() => cultureObservable
            .Select(c => DynamicResourceResolving.GetLocalizedStringUsingCulture(resManager, propertyName, c))
            .StartWith(DynamicResourceResolving.GetLocalizedStringUsingCulture(resManager, propertyName, CultureService.GetCurrentCulture())));

        cachedLocalizables.TryAdd(fullName, localizable);
        return localizable;
    }

    /// <summary>
    /// Converts observable culture info into an observable of the given expression with the lambda function.
    /// <para>Usage: <c>CultureService.CurrentCultureInfo.ObserveFormattableI18n(() => <c>CommonResources</c>.Hello, str => $"{str} World")</c></para>
    /// </summary>
    /// <exception cref="ArgumentNullException"> On null values of cultureObservable, expr or str</exception>
    /// <exception cref="InvalidOperationException">if there is not resource manager associated with the given type</exception>
    public static IObservable<string> ObserveFormattableI18n(
        this IObservable<CultureInfo> cultureObservable,
        Expression<Func<string>> expr,
        Func<string, string> str)
    {
        if (str is null)
        {
            throw new ArgumentNullException(nameof(str));
        }

        var value1 = cultureObservable.ObserveI18n(expr);
        // The formatter runs on every emitted string, including the initial one.
        return value1.Select(t => str(t));
    }

    /// <summary>
    /// Converts observable culture info into an observable of the given expression with the lambda function.
    /// <para>Usage: <c>CultureService.CurrentCultureInfo.ObserveFormattableI18n(() => <c>CommonResources</c>.Hello, () => <c>CommonResources</c>.World, (str1, str2) => $"{str1} {str2}")</c></para>
    /// </summary>
    /// <exception cref="ArgumentNullException"> On null values of cultureObservable, expr1, expr2 or str</exception>
    /// <exception cref="InvalidOperationException">if there is not a resource manager associated with both given types</exception>
    public static IObservable<string> ObserveFormattableI18n(
        this IObservable<CultureInfo> cultureObservable,
        Expression<Func<string>> expr1,
        Expression<Func<string>> expr2,
        Func<string, string, string> str)
    {
        if (str is null)
        {
            throw new ArgumentNullException(nameof(str));
        }

        var value1 = cultureObservable.ObserveI18n(expr1);
        var value2 = cultureObservable.ObserveI18n(expr2);
        // CombineLatest emits only after both texts have produced a value, then again whenever
        // either changes. With the duplicate initial values each text emits, one culture change
        // can yield several intermediate combinations.
        return value1.CombineLatest(value2, ValueTupleBuilder.AsValueTuple).Select(t => str(t.Item1, t.Item2));
    }
}
