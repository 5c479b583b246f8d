/*
 * Registers the WPF presentation layer with a generic host. Visual appearance settings are bound
 * from configuration, and view models, views and settings services are added when the host
 * configures its services. WorkingDataSet, the settings tracker and factory, MainWindowViewModel
 * and MainWindow are singletons; pages and their view models are transient, so each resolution
 * builds a new instance. The main window is also exposed through two interfaces that resolve to
 * that same singleton. The settings interop service is built from the file path passed in.
 */
using System;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Common.Configuration;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Presentation.Common.Settings;
using DORNEVAN.Presentation.ViewModels.DeviceWorkbench.AdvancedOptions;
using DORNEVAN.Presentation.Wpf.Common;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.ViewModels.ApplicationSettings;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Can;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Usb;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Ble;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.AdvancedOptions;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.KeyCalculation;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar;
using DORNEVAN.Presentation.Wpf.Views;
using DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench;
using DORNEVAN.Presentation.Wpf.Views.DeviceDetection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace DORNEVAN.Presentation.Wpf;

public static class HostingBuilderExtensions
{
  /// <summary>
  /// The registrations run later, when the host builds, not during this call; the builder is
  /// returned so calls can be chained.
  /// </summary>
  public static IHostBuilder AddPresentationWpf(
    this IHostBuilder self,
    string appSettingsFile)
  {
    // A null builder is rejected here instead of failing on the ConfigureServices call below.
    if (self == null)
      throw new ArgumentNullException(nameof (self));

    return self.ConfigureServices((context, collection) =>
    {
      // Fills VisualAppearanceSettings options from the host configuration held in the builder
      // context.
      collection.Configure<VisualAppearanceSettings>(options => context.Configuration.BindConfigurationSection(options));
      
      // One WorkingDataSet instance is shared, so navigation pane mode and blur references are
      // seen by every consumer.
      collection.AddSingleton<WorkingDataSet, WorkingDataSet>();
      collection.AddSingleton<ISettingsChangeTracker, DefaultSettingsChangeTracker>();
      collection.AddSingleton<ISettingsFactory, SettingsFactory>();
      collection.AddSingleton<MainWindowViewModel>();
      // Transient registrations give each navigation a new page or view model, so no page state
      // carries over between visits.
      collection.AddTransient<DeviceDetectionViewModel>();
      collection.AddTransient<DeviceWorkbenchViewModel>();
      collection.AddTransient<BleDeviceDetectorViewModel>();
      collection.AddTransient<UsbDeviceDetectorViewModel>();
      collection.AddTransient<CanDeviceDetectorViewModel>();
      collection.AddTransient<FlashFirmwareViewModel>();
      collection.AddTransient<KeyCalculationStatusViewModel>();
      collection.AddTransient<KeyCalculationCalculateViewModel>();
      collection.AddTransient<SettingsViewModel>();
      collection.AddTransient<AdvancedOptionsViewModel>();
      collection.AddTransient<RemoteAutoStartLearningExecutingViewModel>();
      collection.AddTransient<ServiceModeExecutingViewModel>();
      collection.AddTransient<ServiceModeExecutingMessageBoxViewModel>();
      collection.AddTransient<IgnoreButtonLearningSwitchExecutingViewModel>();
      collection.AddTransient<IgnoreButtonCleanViewModel>();
      collection.AddTransient<PanicButtonLearningExecutingViewModel>();
      collection.AddTransient<PanicButtonCleanExecutingViewModel>();
      collection.AddTransient<UserWarningButtonLearnExecutingViewModel>();
      collection.AddTransient<UserWarningButtonCleanExecutingViewModel>();
      collection.AddTransient<DFUModeSwitchViewModel>();
      collection.AddTransient<KeyFobsPairingModeViewModel>();
      collection.AddTransient<PhonesPairingModeViewModel>();
      collection.AddTransient<ResetAllSettingsExecutingViewModel>();
      collection.AddTransient<ResetUserSettingsExecutingViewModel>();
      collection.AddTransient<ApplicationSettingsHomeViewModel>();
      
      // Must stay a singleton because the two factory registrations below hand out this same
      // instance.
      collection.AddSingleton<MainWindow>();
      collection.AddTransient<DeviceDetectionView>();
      collection.AddTransient<DeviceWorkbenchView>();
      collection.AddTransient<BleDeviceDetectorView>();
      collection.AddTransient<UsbDeviceDetectorView>();
      collection.AddTransient<CanDeviceDetectorView>();
      collection.AddTransient<FlashView>();
      collection.AddTransient<FlashStmXView>();
      collection.AddTransient<KeyCalculationView>();
      collection.AddTransient<KeyCalculationCalculateView>();
      collection.AddTransient<SettingsView>();
      collection.AddTransient<AdditionalOptionsView>();
      collection.AddTransient<ApplicationSettingsHomeView>();
      
      // The factory captures appSettingsFile from the enclosing call and builds the service with
      // that path on first resolution.
      collection.AddSingleton<ISettingsInteropService, DefaultSettingsInteropService>((Func<IServiceProvider, DefaultSettingsInteropService>) (_=> new DefaultSettingsInteropService(appSettingsFile)));
      // IMainWindow and IExternalSerialPortChangedNotifier both resolve to the singleton
      // MainWindow, so navigation calls and serial port change events go through the one window.
      collection.AddSingleton<IMainWindow>(ctx => ctx.GetService<MainWindow>());
      collection.AddSingleton<IExternalSerialPortChangedNotifier>(ctx => ctx.GetService<MainWindow>());
    });
  }
}
