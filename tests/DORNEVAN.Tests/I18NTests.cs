using System.Globalization;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using DORNEVAN.I18N;
using DORNEVAN.I18N.AppBase;
using DORNEVAN.Reactive.Ui;
using Xunit;

namespace DORNEVAN.Tests;

// CultureService is process-wide: these tests share it and run one after another in this class.
public class I18NTests
{
    private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");
    private static readonly CultureInfo English = CultureInfo.GetCultureInfo("en-US");

    [Fact]
    public void StringComesInTheCultureSetAndFallsBackToTheNeutralText()
    {
        CultureService.SetCurrentCulture(Russian);
        var culture = CultureService.GetCurrentCulture();

        // "Тёмная" has a Russian text. The lines below show the fallbacks: neutral text, and where
        // no text exists at all, the key name itself.
        Assert.Equal("Тёмная", culture.I18n(() => ApplicationSettings.ApplicationThemeModeDarkTitle));
        Assert.Equal("ESC", culture.I18n(() => ApplicationSettings.KeyBackButtonTitle));
        Assert.Equal("Available devices", culture.I18n(() => DeviceDetection.DeviceDetectorAvailableDevicesTitle));
        Assert.Equal("OkButtonTitle", culture.I18n(() => IglaSettings.OkButtonTitle));
    }

    [Fact]
    public void ResourceResolvedAtRunTimeFollowsTheLanguageSwitch()
    {
        CultureService.SetCurrentCulture(English);
        var resourceManager = DynamicResourceResolving.GetRuntimeResourceManagerFromResourceType(typeof(ApplicationSettings));
        // With ImmediateScheduler the value updates during SetCurrentCulture, so the assert right
        // after sees the new text.
        using var text = CultureService.CurrentCultureInfo.ToLightweightObservableI18n(ImmediateScheduler.Instance, resourceManager, nameof(ApplicationSettings.ApplicationThemeTitle));
        Assert.Equal("Theme of the applicaiton", text.Value);

        CultureService.SetCurrentCulture(Russian);

        Assert.Equal("Тема приложения", text.Value);
    }

    [Fact]
    public void ObservedTextStartsInTheCultureCurrentAtSubscription()
    {
        var found = CultureService.GetCurrentCulture();
        try
        {
            CultureService.SetCurrentCulture(English);
            var text = CultureService.CurrentCultureInfo.ObserveI18n(() => ApplicationSettings.ApplicationThemeModeDarkTitle);
            // The switch comes before Take(1).Wait subscribes, so the first value is in Russian
            // although the observable was made under English.
            CultureService.SetCurrentCulture(Russian);

            Assert.Equal("Тёмная", text.Take(1).Wait());
        }
        finally
        {
            // The culture found at the start is restored for the tests that follow.
            CultureService.SetCurrentCulture(found);
        }
    }
}
