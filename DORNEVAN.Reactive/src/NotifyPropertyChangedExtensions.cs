using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Linq;
using DORNEVAN.Common;

namespace DORNEVAN.Reactive;

public static class NotifyPropertyChangedExtensions
{
    /// <summary>
    /// Every subscription adds its own handler to PropertyChanged, and disposing it removes that
    /// handler.
    /// </summary>
    public static IObservable<PropertyChangedEventArgs> PropertyChangedAsObservable<TSubject>(this TSubject subject)
        where TSubject : INotifyPropertyChanged
        => Observable.FromEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>(
            h => (_, e) => h(e),
            h => subject.PropertyChanged += h,
            h => subject.PropertyChanged -= h);

    /// <summary>
    /// Emits the property's value each time PropertyChanged names it (or names no property), and
    /// first its current value when isPushCurrentValueAtFirst is set.
    /// </summary>
    public static IObservable<TProperty> ObserveProperty<TSubject, TProperty>(this TSubject subject,
        Expression<Func<TSubject, TProperty>> propertySelector,
        bool isPushCurrentValueAtFirst = true)
        where TSubject : INotifyPropertyChanged
    {
        ArgumentNullException.ThrowIfNull(subject);
        var getter = AccessorCache<TSubject>.LookupGetter(propertySelector, out var propertyName);

        var changes = subject.PropertyChangedAsObservable()
            .Where(e => string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
            .Select(_ => getter(subject));

        return isPushCurrentValueAtFirst
            ? Observable.Defer(() => changes.StartWith(getter(subject)))
            : changes;
    }
}
