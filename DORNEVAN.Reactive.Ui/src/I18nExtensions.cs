using System.Globalization;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using DORNEVAN.I18N;
using DORNEVAN.Reactive.Ui;
using System.Resources;
using System;

namespace DORNEVAN.Reactive.Ui
{
    /// <summary>
    /// Provides extension methods for creating observable properties from culture information
    /// for internationalization (i18n) scenarios.
    /// </summary>
    public static class I18nExtensions
    {
        /// <summary>
        /// Converts a culture change observable into an observable property that automatically updates
        /// when the culture changes.
        /// </summary>
        /// <param name="cultureObservable">Observable sequence of culture information.</param>
        /// <param name="scheduler">Scheduler used for property notifications.</param>
        /// <param name="i18nStringLoader">Function to load localized strings for a specific culture.</param>
        /// <returns>A one-way observable property that updates when the culture changes.</returns>
        /// <remarks>
        /// <para>
        /// This extension method creates an observable property that automatically updates whenever
        /// the specified culture information changes. The property value is computed by calling
        /// the provided string loader function with the current culture information.
        /// </para>
        /// <para>
        /// The resulting property uses <see cref="PropertyMode.DistinctUntilChanged"/>
        /// and <see cref="PropertyMode.RaiseLatestValueOnSubscribe"/> modes,
        /// meaning it only raises events when the value actually changes and immediately provides the current value to new subscribers.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="cultureObservable"/> or <paramref name="i18nStringLoader"/> is null.
        /// </exception>
        public static IObservableOneWayProperty<string> ToObservableI18n(this IObservable<CultureInfo> cultureObservable, 
            IScheduler scheduler, 
            Func<CultureInfo?, string> i18nStringLoader)
        {
            // CultureInfo.CurrentCulture is read once, at call time, on the calling thread. Later
            // culture changes reach the property only through cultureObservable.
            return cultureObservable.ToObservableI18n(scheduler, CultureInfo.CurrentCulture, i18nStringLoader);
        }

        /// <summary>
        /// Lightweight counterpart of the overload above, with the same current-culture default.
        /// </summary>
        public static IObservableOneWayProperty<string> ToLightweightObservableI18n(this IObservable<CultureInfo> cultureObservable, 
            IScheduler scheduler,
            Func<CultureInfo?, string> i18nStringLoader)
        {
            return cultureObservable.ToLightweightObservableI18n(scheduler,
                CultureInfo.CurrentCulture,
                i18nStringLoader);
        }

        /// <summary>
        /// Converts a culture change observable into an observable property with a custom default culture,
        /// automatically updating when the culture changes.
        /// </summary>
        /// <param name="cultureObservable">Observable sequence of culture information.</param>
        /// <param name="scheduler">Scheduler used for property notifications.</param>
        /// <param name="defaultCultureInfo">Culture to use for initial property value.</param>
        /// <param name="i18nStringLoader">Function to load localized strings for a specific culture.</param>
        /// <returns>A one-way observable property with custom default culture that updates when culture changes.</returns>
        /// <remarks>
        /// <para>
        /// This overload allows specifying a custom default culture for the initial property value.
        /// This is useful when the default culture should differ from the current thread culture,
        /// or when culture information might not be available initially.
        /// </para>
        /// <para>
        /// The property automatically loads localized content using the provided string loader function
        /// and updates whenever the culture observable emits a new culture information object.
        /// </para>
        /// </remarks>
        /// <exception cref="ArgumentNullException">
        /// Thrown when <paramref name="cultureObservable"/> or <paramref name="i18nStringLoader"/> is null.
        /// </exception>
        public static IObservableOneWayProperty<string> ToObservableI18n(this IObservable<CultureInfo> cultureObservable, 
            IScheduler scheduler,
            CultureInfo? defaultCultureInfo, 
            Func<CultureInfo?, string> i18nStringLoader)
        {
            ArgumentNullException.ThrowIfNull(cultureObservable, nameof(cultureObservable));
            ArgumentNullException.ThrowIfNull(i18nStringLoader, nameof(i18nStringLoader));
            // Built as a two-way property but returned only through the one-way interface. The
            // loader runs here once for defaultCultureInfo, so it must accept null, and its
            // exceptions surface from this call. Afterwards Select runs it for each culture the
            // source emits, on the thread that emits it.
            return new ObservableTwoWayProperty<string>(cultureObservable.Select(c => i18nStringLoader(c)),
                scheduler, 
                i18nStringLoader(defaultCultureInfo));
        }

        public static IObservableOneWayProperty<string> ToLightweightObservableI18n(
            this IObservable<CultureInfo> cultureObservable,
            IScheduler scheduler,
            CultureInfo? defaultCultureInfo,
            Func<CultureInfo?, string> i18nStringLoader)
        {
            ArgumentNullException.ThrowIfNull(cultureObservable, nameof(cultureObservable));
            ArgumentNullException.ThrowIfNull(i18nStringLoader, nameof(i18nStringLoader));
            // The method group behaves like the lambda in the overload above. The initial value is
            // likewise computed eagerly, during this call.
            return new LightweightObservableOneWayProperty<string>(
                cultureObservable.Select(i18nStringLoader), scheduler, i18nStringLoader(defaultCultureInfo));
        }

        /// <summary>
        /// resourceManager and key are not validated here; they are first used when
        /// cultureObservable emits. No initial value is passed, so no localized text is loaded
        /// until the first culture arrives.
        /// </summary>
        public static IObservableOneWayProperty<string> ToLightweightObservableI18n(
            this IObservable<CultureInfo> cultureObservable,
            IScheduler scheduler,
            ResourceManager resourceManager,
            string key)
        {
            ArgumentNullException.ThrowIfNull(cultureObservable, nameof(cultureObservable));
            return new LightweightObservableOneWayProperty<string>(
                cultureObservable.Select(c => DynamicResourceResolving.GetLocalizedStringUsingCulture(resourceManager, key, c)), scheduler);
        }
    }
}
