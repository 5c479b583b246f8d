/*
 * Turns an observable stream of cultures into a read-only string property that reloads a localized
 * string whenever the culture changes. Each overload maps every emitted CultureInfo to a string
 * and hands the mapped stream, the scheduler, an initial value and the flags DistinctUntilChanged
 * and RaiseLatestValueOnSubscribe to a property constructor. The full variant builds an
 * ObservableTwoWayProperty returned through the one-way interface; the lightweight variants build
 * a LightweightObservableOneWayProperty.
 */
using System;
using System.Globalization;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DORNEVAN.I18N;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Reactive.Ui;

public static class I18nExtensions
{
    /// <summary>
    /// CultureInfo.CurrentCulture is read once, at the time of this call, and only to produce the
    /// initial value.
    /// </summary>
    public static IObservableOneWayProperty<string> ToObservableI18n(this IObservable<CultureInfo> cultureObservable, IScheduler scheduler, Func<CultureInfo, string> i18nStringLoader) => ToObservableI18n(cultureObservable, scheduler, CultureInfo.CurrentCulture, i18nStringLoader);
    
    public static IObservableOneWayProperty<string> ToLightweightObservableI18n(this IObservable<CultureInfo> cultureObservable, IScheduler scheduler, Func<CultureInfo, string> i18nStringLoader) => ToLightweightObservableI18n(cultureObservable, scheduler, CultureInfo.CurrentCulture, i18nStringLoader);
    
    public static IObservableOneWayProperty<string> ToObservableI18n(this IObservable<CultureInfo> cultureObservable, IScheduler scheduler, CultureInfo defaultCultureInfo, Func<CultureInfo, string> i18nStringLoader)
    {
        if (cultureObservable is null) throw new ArgumentNullException(nameof(cultureObservable));
        if (i18nStringLoader is null) throw new ArgumentNullException(nameof(i18nStringLoader));
        
        // The loader runs once per emitted culture for each subscription to this mapped stream;
        // for example, emitting fr-FR and then de-DE calls i18nStringLoader twice.
        var i18n = cultureObservable.Select(c => i18nStringLoader(c));
        
        // The loader is also called eagerly here with defaultCultureInfo. The property therefore
        // holds a string before the source emits anything, and a loader exception escapes from
        // this method.
        return new ObservableTwoWayProperty<string>(i18n, scheduler, 
            i18nStringLoader(defaultCultureInfo),
            PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe);
    }
    public static IObservableOneWayProperty<string> ToLightweightObservableI18n(this IObservable<CultureInfo> cultureObservable, IScheduler scheduler, CultureInfo defaultCultureInfo, Func<CultureInfo, string> i18nStringLoader)
    {
        if (cultureObservable is null) throw new ArgumentNullException(nameof(cultureObservable));
        if (i18nStringLoader is null) throw new ArgumentNullException(nameof(i18nStringLoader));
        
        var i18n = cultureObservable.Select(c => i18nStringLoader(c));
        
        return new LightweightObservableOneWayProperty<string>(i18n, scheduler, 
            i18nStringLoader(defaultCultureInfo),
            PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe);
    }
    
    /// <summary>
    /// The initial value here is null, so the property holds no string until the culture source
    /// emits. Each emitted culture is then resolved through DynamicResourceResolving using
    /// resourceManager and key.
    /// </summary>
    public static IObservableOneWayProperty<string> ToLightweightObservableI18n(this IObservable<CultureInfo> cultureObservable, IScheduler scheduler, System.Resources.ResourceManager resourceManager, string key)
    {
        if (cultureObservable is null) throw new ArgumentNullException(nameof(cultureObservable));
        
        var i18n = cultureObservable.Select(c => DynamicResourceResolving.GetLocalizedStringUsingCulture(resourceManager, key, c));
        
        return new LightweightObservableOneWayProperty<string>(i18n, scheduler, 
            null,
            PropertyMode.DistinctUntilChanged | PropertyMode.RaiseLatestValueOnSubscribe);
    }
}
