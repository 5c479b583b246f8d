/*
 * Backs the application settings page with three two-way settings, accent color, theme and
 * language, each paired with a read-only list of choices. The constructor seeds each property from
 * the stored VisualAppearanceSettings or from the current ThemeManager theme. It then subscribes
 * to each property, so every change is written back through ISettingsInteropService.UpdateAsync
 * with the subscription's cancellation token. Every disposable it creates is handed to
 * RegisterSubscription through DisposeWithin.
 */
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Common;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Common.Settings;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using ModernWpf;
using Microsoft.Extensions.Options;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System;
using System.Windows.Media;
using System.Windows.Input;

namespace DORNEVAN.Presentation.Wpf.ViewModels.ApplicationSettings;

public class ApplicationSettingsHomeViewModel : ObservableViewModel
{
    /// <summary>
    /// Built per instance in the constructor, because each entry's title observes the current
    /// culture through a subscription registered with this view model.
    /// </summary>
    private readonly List<AppTheme> defaultThemes;

    public IObservableTwoWayProperty<Color?> CurrentColor { get; }

    public ReadOnlyObservableCollection<ApplicationThemeColor> AvailableColor { get; }

    public IObservableTwoWayProperty<ApplicationTheme?> CurrentApplicationTheme { get; }

    public ReadOnlyObservableCollection<AppTheme> AvailableApplicationThemes { get; }

    public IObservableTwoWayProperty<CultureInfo> CurrentLanguage { get; }

    public ReadOnlyObservableCollection<AppLanguage> AvailableLanguages { get; }

    public ICommand ResetAccentColorCommand { get; }

    /// <summary>
    /// Shared accent palette of 48 hex colors, which AvailableColor copies, so the static list
    /// itself is never exposed for change.
    /// </summary>
    private static readonly List<ApplicationThemeColor> defaultColors = new()
    {
        new ApplicationThemeColor("#FFB900"),
        new ApplicationThemeColor("#FF8C00"),
        new ApplicationThemeColor("#F7630C"),
        new ApplicationThemeColor("#CA5010"),
        new ApplicationThemeColor("#DA3B01"),
        new ApplicationThemeColor("#EF6950"),
        new ApplicationThemeColor("#D13438"),
        new ApplicationThemeColor("#FF4343"),
        new ApplicationThemeColor("#E74856"),
        new ApplicationThemeColor("#E81123"),
        new ApplicationThemeColor("#EA005E"),
        new ApplicationThemeColor("#C30052"),
        new ApplicationThemeColor("#E3008C"),
        new ApplicationThemeColor("#BF0077"),
        new ApplicationThemeColor("#C239B3"),
        new ApplicationThemeColor("#9A0089"),
        new ApplicationThemeColor("#0078D7"),
        new ApplicationThemeColor("#0063B1"),
        new ApplicationThemeColor("#8E8CD8"),
        new ApplicationThemeColor("#6B69D6"),
        new ApplicationThemeColor("#8764B8"),
        new ApplicationThemeColor("#744DA9"),
        new ApplicationThemeColor("#B146C2"),
        new ApplicationThemeColor("#881798"),
        new ApplicationThemeColor("#0099BC"),
        new ApplicationThemeColor("#2D7D9A"),
        new ApplicationThemeColor("#00B7C3"),
        new ApplicationThemeColor("#038387"),
        new ApplicationThemeColor("#00B294"),
        new ApplicationThemeColor("#018574"),
        new ApplicationThemeColor("#00CC6A"),
        new ApplicationThemeColor("#10893E"),
        new ApplicationThemeColor("#7A7574"),
        new ApplicationThemeColor("#5D5A58"),
        new ApplicationThemeColor("#68768A"),
        new ApplicationThemeColor("#515C6B"),
        new ApplicationThemeColor("#567C73"),
        new ApplicationThemeColor("#486860"),
        new ApplicationThemeColor("#498205"),
        new ApplicationThemeColor("#107C10"),
        new ApplicationThemeColor("#767676"),
        new ApplicationThemeColor("#4C4A48"),
        new ApplicationThemeColor("#69797E"),
        new ApplicationThemeColor("#4A5459"),
        new ApplicationThemeColor("#647C64"),
        new ApplicationThemeColor("#525E54"),
        new ApplicationThemeColor("#847545"),
        new ApplicationThemeColor("#7E735F")
    };

    /// <summary>
    /// Language choices, each a display name with its culture, where the culture's Name is what
    /// gets stored in settings.
    /// </summary>
    private static readonly List<AppLanguage> defaultLanguages = new()
    {
        new("Русский", CultureInfo.GetCultureInfo("ru-RU")),
        new("English (United States)", CultureInfo.GetCultureInfo("en-US"))
    }; 


    public ApplicationSettingsHomeViewModel(
        ISettingsInteropService settingsInteropService,
        IOptions<VisualAppearanceSettings> visualAppearance)
    {
        // Both dependencies are checked before any state is built, so a null argument leaves no
        // subscriptions behind.
        if (settingsInteropService is null)
            throw new ArgumentNullException(nameof(settingsInteropService));
        if (visualAppearance is null)
            throw new ArgumentNullException(nameof(visualAppearance));

        defaultThemes = new()
        {
            new AppTheme(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.ApplicationSettings.ApplicationThemeModeLightTitle),
                ApplicationTheme.Light).DisposeWithin(RegisterSubscription),

            new AppTheme(CultureService.CurrentCultureInfo.ObserveI18n(() => AppBase.ApplicationSettings.ApplicationThemeModeDarkTitle),
                ApplicationTheme.Dark).DisposeWithin(RegisterSubscription)
        };

        // The accent color comes from the stored settings through GetAccentColor, while the theme
        // starts from ThemeManager.Current rather than from the stored Theme.
        this.CurrentColor = visualAppearance.Value.GetAccentColor().CreateLightweightTwoWayPropertyNotifyOnMain().DisposeWithin(RegisterSubscription);
        // The inner ObservableCollection copies the list, and the read-only wrapper keeps the view
        // from adding or removing items.
        this.AvailableColor = new(new(defaultColors));
        this.CurrentApplicationTheme = ThemeManager.Current.ApplicationTheme.CreateLightweightTwoWayPropertyNotifyOnMain().DisposeWithin(RegisterSubscription);
        this.AvailableApplicationThemes = new(new(defaultThemes));
        // A stored culture name is resolved with GetCultureInfo, which throws for an unknown name,
        // and without one the current culture is used.
        this.CurrentLanguage = (visualAppearance.Value.Culture is not null
            ? CultureInfo.GetCultureInfo(visualAppearance.Value.Culture) : CultureInfo.CurrentCulture)
            .CreateLightweightTwoWayPropertyNotifyOnMain().DisposeWithin(RegisterSubscription);

        this.AvailableLanguages = new(new(defaultLanguages));
        // Setting the color to default means null, which the CurrentColor subscription then passes
        // on to SetAccentColor.
        this.ResetAccentColorCommand = CommandFactory.FromAction(() => this.CurrentColor.Value = default).DisposeWithin(RegisterSubscription);

        CurrentColor.SubscribeAsync(async (c, ct) =>
        {
            // Each new color, including null from the reset command, is applied by SetAccentColor
            // inside UpdateAsync.
            await settingsInteropService.UpdateAsync(visualAppearance, e => e.SetAccentColor(c), ct);
        }).DisposeWithin(RegisterSubscription);

        CurrentApplicationTheme.SubscribeAsync(async (c, ct) =>
        {
            // The selected theme is stored as Theme and can be null.
            await settingsInteropService.UpdateAsync(visualAppearance, e => e.Theme = c, ct);
        }).DisposeWithin(RegisterSubscription);

        CurrentLanguage.SubscribeAsync(async (c, ct) =>
        {
            // Only the culture name is stored, such as "ru-RU", which is the form the constructor
            // reads back through GetCultureInfo.
            await settingsInteropService.UpdateAsync(visualAppearance, e => e.Culture = c.Name, ct);
        }).DisposeWithin(RegisterSubscription);
    }
}
