/*
 * Starts the single-instance WPF application and turns every unhandled exception into an immediate
 * process termination. On Startup a splash screen is shown and the main-thread synchronization
 * context is captured. The generic host is then built and started on the thread pool, device
 * transports are registered, and update cleanup and the latest-version check run at the same time.
 * Window creation, theming and the optional update popup are then posted back to the main thread.
 * The host, the startup task and the update subscription are collected in one CompositeDisposable,
 * which is released on Exit.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reactive.Disposables;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Configuration;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Text;

using DORNEVAN.I18N;

using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Domain.AppUpdate;

using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using DORNEVAN.Transport.RF.Bluegiga;
using DORNEVAN.Transport.Can.CanProg;
using DORNEVAN.Transport.Usb.StmVirtualCom;
using DORNEVAN.Presentation.Common;
using DORNEVAN.Presentation.Common.Settings;
using DORNEVAN.Presentation.Wpf.Common;
using DORNEVAN.Presentation.Wpf.ViewModels.Update;
using DORNEVAN.Presentation.Wpf.Views.Update;

using ModernWpf;
using ModernWpf.Controls;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf
{
    public partial class App : SingleInstanceApplication
    {
        /// <summary>
        /// Only a file name; BuildHostAsync places it inside the per-user ApplicationData folder.
        /// </summary>
        private const string AppSettingsFile = "appsettings.json";

        /// <summary>
        /// Shown in ApplicationStartup and closed only in BuildApplicationAsync, after the main
        /// window is ready.
        /// </summary>
        private readonly SplashScreen splashScreen;
        /// <summary>
        /// Owns the started host, the startup task and the update-command subscription;
        /// ApplicationExit disposes all of them together.
        /// </summary>
        private readonly CompositeDisposable disposables;

        public App()
        {
            this.ShutdownMode = ShutdownMode.OnLastWindowClose;

            // Failures from the UI dispatcher, from any AppDomain thread and from unobserved tasks
            // are all routed to OnExceptionThrown, which ends the process.
            this.DispatcherUnhandledException += Dispatcher_UnhandledException;
            this.Dispatcher.UnhandledException += Dispatcher_UnhandledException;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            this.splashScreen = new SplashScreen(Presentation.EnvironmentInfo.SplashScreenPath);
            this.disposables = new CompositeDisposable();

            this.Startup += ApplicationStartup;
            this.Exit += ApplicationExit;
        }

        private static void ApplicationStartup(object sender, StartupEventArgs e)
        {
            // The handler is static, so the application instance is taken from sender; any other
            // sender is treated as a programming error.
            if (sender is not App application)
            {
                throw new InvalidOperationException("sender is not App");
            }

            // Always show SplashScreen while building instance of IHost.
            // Because it helps us to reduce user stop waiting.
            var state = (application, e);
            // autoClose is false, so the splash stays up through the whole host build until
            // BuildApplicationAsync closes it.
            application.splashScreen.Show(autoClose: false, topMost: true);

            // Must run here on the UI thread, before the background work starts, because
            // BuildApplicationAsync later posts window creation to TaskEx.MainThreadContext.
            TaskEx.SetMainThreadSynchronizationContextFromCurrent();

            // Running heavy task of building IHost with DI container on the thread pull
            TaskEx.RunScheduled(
                TaskEx.DefaultFactory,
                state,
                async (state, ct) =>
                    {
                        // The app and its arguments come in through the state tuple rather than
                        // from the enclosing scope.
                        var (application, e) = state;
                        var host = await App.BuildHostAsync(e.Args, ct);
                        // The host is registered for disposal before StartAsync, so it is released
                        // on exit even if starting it throws.
                        await host.DisposeWith(application.disposables)
                                .StartAsync(ct);

                        // Runs only after the host has started, because it resolves services and
                        // options from the running host.
                        await application.BuildApplicationAsync(host, ct);
                    },
                TaskCreationOptions.None)
                .DisposeWith(application.disposables);
        }

        private static void ApplicationExit(object sender, ExitEventArgs e)
        {
            if (sender is not App application)
            {
                throw new InvalidOperationException("sender is not App");
            }

            application.disposables.Dispose();
        }

        private static async Task<IHost> BuildHostAsync(string[] args, CancellationToken ct)
        {
            // Only IsGodMode is used here; it decides whether the extra logger is added.
            var argsParser = new ArgsParser(args);

            var localAppPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                EnvironmentInfo.AppDeveloper,
                EnvironmentInfo.AppFolder);
            // PathEx.EvaluatePath is called only when the folder is missing, before the settings
            // file is written into it.
            if (Directory.Exists(localAppPath) == false)
            {
                PathEx.EvaluatePath(localAppPath);
            }

            var appSettingsPath = Path.Combine(localAppPath, App.AppSettingsFile);
            // A missing settings file is created holding an empty JSON object; an existing file is
            // never overwritten.
            if (File.Exists(appSettingsPath) == false)
            {
                await File.WriteAllTextAsync(appSettingsPath, "{}", ct);
            }
            // appSettingsPath is absolute, so the per-user file is read even though the base path
            // is the current directory.
            var hostBuilder = new HostBuilder()
                                .ConfigureAppConfiguration((context, builder) => builder.SetBasePath(Environment.CurrentDirectory)
                                                                                        .AddJsonFile(appSettingsPath, optional: true))
                                .ConfigureServices((context, services) =>
                                {
                                    services.Configure<LoggerFilterOptions>(options => context.Configuration.BindConfigurationSection(options));

                                    _ = services.AddSingleton<IHostLifetime, SingleInstanceLifetime>()
                                                .AddSingleton<INotificationManager, NotificationManager>()
                                                .AddSingleton<IEnvironmentService, EnvironmentService>();
                                })
                                .ConfigureLogging(builder =>
                                {
                                    // The extra logger is added only when the parser found the
                                    // god-mode argument.
                                    if (argsParser.IsGodMode)
                                    {
                                        _ = builder.AddZeroLoggerTracy();
                                    }
                                })
                                .ConfigureBussinessLayer(EnvironmentInfo.Version, EnvironmentInfo.Branding)
                                .AddPresentationWpf(appSettingsPath);

            // Builds only; ApplicationStartup starts the host afterwards.
            return hostBuilder.Build();
        }

        private async Task BuildApplicationAsync(IHost host, CancellationToken ct)
        {
            var mediator = host.Services.GetRequiredService<MediatorService>();
            var visualAppearanceSettingsOptions = host.Services.GetRequiredService<IOptions<VisualAppearanceSettings>>();

            var visualAppearance = visualAppearanceSettingsOptions.Value;
            // An empty or whitespace culture keeps the current culture; otherwise the stored name
            // is used, for example "de-DE" gives the German culture.
            CultureService.SetCurrentCulture(string.IsNullOrWhiteSpace(visualAppearance.Culture) ?
                CultureInfo.CurrentCulture :
                CultureInfo.GetCultureInfo(visualAppearance.Culture));

            var deviceManagerProvider = host.Services.GetRequiredService<IDeviceManagerProvider>();
            // Registers the RF, USB virtual COM and CAN transports with the device manager before
            // any window exists.
            deviceManagerProvider.RegisterProvider(new BluegigaDeviceRegistrationPoint());
            deviceManagerProvider.RegisterProvider(new StmVirtualComDeviceRegistrationPoint());
            deviceManagerProvider.RegisterProvider(new CanProgDeviceRegistrationPoint());

            // Both operations start before anything is awaited, so they run concurrently; WhenAll
            // waits for both.
            var cleanUpUpdateTask = mediator.CleanupUpdateAsync(ct);
            var latestVersionTask = mediator.CheckLastestVersionAsync(ct);

            await ValueTaskEx.WhenAll(cleanUpUpdateTask, latestVersionTask);

            // WPF windows and the theme must be touched on the UI thread, so this work is posted
            // to the context captured in ApplicationStartup.
            await TaskEx.MainThreadContext.PostAsync(() =>
            {
                var mainWindow = host.Services.GetRequiredService<MainWindow>();

                var theme = ThemeManager.Current;
                // A missing theme in the settings falls back to
                // EnvironmentInfo.DefaultApplicationTheme.
                theme.ApplicationTheme = visualAppearance.Theme ?? EnvironmentInfo.DefaultApplicationTheme;
                theme.AccentColor = visualAppearance.GetAccentColor();

                this.splashScreen.Close(TimeSpan.FromMilliseconds(450));
                mainWindow.Show();

                // Result is read only after WhenAll has completed. Example: a latest version of
                // 4.6.0 against a current 4.5.0 makes the comparison true and shows the popup.
                var latestVersion = latestVersionTask.Result.Info.Version;
                var currentVersion = EnvironmentInfo.FullVersion;

                if (latestVersion > currentVersion)
                {
                    UpdateApplicationViewModel viewModel = new(EnvironmentInfo.FullVersion, latestVersionTask.Result.Info);
                    // Pressing update now calls InternalUpdateLogic.CreateUpdateHelper; the
                    // subscription is disposed when the application exits.
                    viewModel.OnUpdateNowCommand
                        .Subscribe(_ => InternalUpdateLogic.CreateUpdateHelper())
                        .DisposeWith(this.disposables);

                    // The update prompt is shown inside the main window through its message-box
                    // slot, not as a separate window.
                    mainWindow.SwitchToMessageBox(() => new UpdateApplicationPopup(host.Services, viewModel));
                }
            });
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // The exception is marked observed, but the process still terminates in
            // OnExceptionThrown like the other handlers.
            e.SetObserved();

            App.OnExceptionThrown(e.Exception);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) => App.OnExceptionThrown(e.ExceptionObject as Exception);
        private static void Dispatcher_UnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // Handled stops WPF's default handling; FailFast follows anyway.
            e.Handled = true;
            App.OnExceptionThrown(e.Exception);
        }

        private static void OnExceptionThrown(Exception ex)
        {
            // FailFast records the message and stack trace and ends the process at once, so
            // finally blocks, the Exit handler and the disposables do not run.
            Environment.FailFast(ZeroString.Format("Message: {0}\r\nStack trace: {1}", ex.Message, ex.StackTrace));
        }
    }
}
