using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Api.AppUpdate.Handlers;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Api.Firmware;
using DORNEVAN.Bussiness.Api.Firmware.Handlers;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Bussiness.Common.Settings;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Bussiness.Domain.AtlasGsm;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Logic.AppUpdate;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;
using DORNEVAN.Common.Configuration;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;

namespace DORNEVAN.Bussiness;

/// <summary>
/// The business layer's registration point: the app (DORNEVAN.Presentation.Wpf) calls ConfigureBussinessLayer while it
/// builds its host. Device handlers run one at a time on the central dispatcher's task queue; the
/// update and firmware-file handlers run directly.
/// </summary>
public static class BussinessLayerHostBuilderExtensions
{
    /// <summary>The named HTTP client of the update repository.</summary>
    internal const string UpdateRepositoryClient = "author-alarm-nexus";

    /// <summary>The named HTTP client of the remote key-calculation service.</summary>
    internal const string KeyServiceClient = "gsm-atlas";

    /// <summary>
    /// Only queues the registrations. Nothing is resolved or bound until the host is built.
    /// </summary>
    public static IHostBuilder ConfigureBussinessLayer(this IHostBuilder self, Version version, ApplicationBranding branding)
    {
        // Throws before any registration is queued when self is null.
        ArgumentNullException.ThrowIfNull(self);

        // The host runs this callback when it builds, so the settings bound here come from the
        // final configuration.
        return self.ConfigureServices((context, services) =>
        {
            // Sections "updatesettings", "applicationsessionsettings", "debuggingsessionsettings".
            services.Configure<UpdateSettings>(options => context.Configuration.BindConfigurationSection(options))
                    .Configure<ApplicationSessionSettings>(options => context.Configuration.BindConfigurationSection(options))
                    .Configure<DebuggingSessionSettings>(options => context.Configuration.BindConfigurationSection(options))
                    .Configure<GsmAtlasSettings>(options => context.Configuration.BindConfigurationSection(options));

            // The repository address is a setting (UpdateSettings.BaseAddress, ending with /).
            services.AddHttpClient(UpdateRepositoryClient, (provider, client) =>
                client.BaseAddress = provider.GetRequiredService<IOptions<UpdateSettings>>().Value.BaseAddress);
            // The key service address is a setting too (GsmAtlasSettings.BaseAddress, ending with /).
            services.AddHttpClient(KeyServiceClient, (provider, client) =>
                client.BaseAddress = provider.GetRequiredService<IOptions<GsmAtlasSettings>>().Value.BaseAddress);

            // The brandings share their names and numbers with the repository brandings; one
            // without a repository (Manufactory) fails the version check.
            services.AddSingleton(provider => new AppRepositoryService((RepositoryBranding)branding, provider.GetRequiredService<IOptions<UpdateSettings>>()));
            services.AddSingleton<IUpdateFileStorage, DefaultUpdateFileStorage>();

            // All of these are singletons: one instance of each for the life of the host.
            services.AddSingleton<MediatorService>();
            // This one queue is shared by every device handler, so the one-at-a-time device
            // handling depends on it staying a singleton. A scoped or transient registration would
            // give each consumer its own queue.
            services.AddSingleton<ITaskQueue>(_ => new SerialTaskQueue(TaskEx.DefaultFactory));
            services.AddSingleton<IDeviceManagerProvider, DefaultDeviceManagerProvider>();
            services.AddSingleton<IglaConnectionManager>();
            services.AddSingleton<IglaDiscoveryManager>();
            services.AddSingleton<LegacyFlashingServiceFactory>();
            services.AddSingleton<PlatformXFlashingServiceFactory>();
            // Tag changes the TIS listening handler forwards go to the notification's broker.
            services.AddSingleton<INotificationHandler<TagInformationServiceNotification>, BrokerNotificationHandler<TagInformationServiceNotification>>();

            // A notification type needs a broker registered here before it can be published
            // through one. CurrentDeviceManagerStatusChangeNotification is the only one registered
            // as buffered.
            services.AddNotificationBroker<DeviceStateChangeCommand>()
                    .AddBufferedNotificationBroker<CurrentDeviceManagerStatusChangeNotification>()
                    .AddNotificationBroker<DeviceConfigurationChangeCommand>()
                    .AddNotificationBroker<DetachFromDeviceNotification>()
                    .AddNotificationBroker<FlashDeviceMessageStatusNotification>()
                    .AddNotificationBroker<FlashDeviceProgressStatusNotification>()
                    .AddNotificationBroker<FlashDeviceStageStatusNotification<FlashClassicStage>>()
                    .AddNotificationBroker<FlashDeviceStageStatusNotification<FlashStmXStage>>()
                    .AddNotificationBroker<FlashDeviceStageStatusNotification<FlashNRFStage>>()
                    .AddNotificationBroker<FlashDeviceStageStatusNotification<CalculationStage>>()
                    .AddNotificationBroker<CalculationCancellationChanged>()
                    .AddNotificationBroker<TagInformationServiceNotification>()
                    .AddNotificationBroker<DownloadProgressCommand>();

            // These handlers get DefaultQueryBehavior and do not go through the central
            // dispatcher.
            services.AddHandler<CheckLatestVersionAvailableRequest, Result<UpdateInfo>, CheckLatestVersionAvailableHandler>()
                    .AddHandler<ChecksumUpdateFileRequest, Result<ChecksumUpdateFileResponse>, ChecksumUpdateFileHandler>()
                    .AddHandler<CleanupUpdateRequest, Result, CleanupUpdateHandler>()
                    .AddHandler<DownloadUpdateRequest, Result, DownloadUpdateHandler>()
                    .AddHandler<InstallUpdateRequest, Result, InstallUpdateHandler>()
                    .AddHandler<CheckFirmwareRequirementsRequest, CheckFirmwareRequirementsResponse, CheckFirmwareRequirementsHandler>()
                    .AddHandler<FirmwareModelRequest, FirmwareModelResponse, FirmwareModelHandler>();

            // Device requests must be registered here rather than with AddHandler, so that they
            // get IglaCentralDispatcherBehavior. Each request type is registered once, with the
            // exact response type its handler returns.
            services.AddDeviceHandler<ScanningForDevicesRequest, Result, ScanningForDevicesHandler>()
                    .AddDeviceHandler<StopScanningForDevicesRequest, Result, StopScanningForDevicesHandler>()
                    .AddDeviceHandler<AttachToDeviceRequest, Result, AttachToDeviceHandler>()
                    .AddDeviceHandler<DetachFromDeviceRequest, Result, DetachFromDeviceHandler>()
                    .AddDeviceHandler<DevicePropertiesRequest, Result<IDeviceProperties>, DevicePropertiesHandler>()
                    .AddDeviceHandler<DeviceCapabilitiesRequest, Result<DeviceCapabilitiesResponse>, DeviceCapabilitiesHandler>()
                    .AddDeviceHandler<DeviceReloadInfoRequest, Result, DeviceReloadInfoHandler>()
                    .AddDeviceHandler<ProtocolGetParamRequest, Result<ProtocolGetSetParamResponse>, ProtocolGetParamHandler>()
                    .AddDeviceHandler<ProtocolSetParamRequest, Result<ProtocolGetSetParamResponse>, ProtocolSetParamHandler>()
                    .AddDeviceHandler<ProtocolStmResetRequest, Result, ProtocolStmResetHandler>()
                    .AddDeviceHandler<FlashDeviceClassicRequest, Result, FlashDeviceClassicHandler>()
                    .AddDeviceHandler<FlashDeviceStmXRequest, Result, FlashDeviceStmXHandler>()
                    .AddDeviceHandler<FlashDevicePlatformXRequest, Result, FlashDevicePlatformXHandler>()
                    .AddDeviceHandler<FlashDeviceNRFRequest, Result, FlashDeviceNRFHandler>()
                    .AddDeviceHandler<ResetUserSettingsRequest, Result, ResetUserSettingsHandler>()
                    .AddDeviceHandler<KeyFobsPairingModeRequest, KeyFobsPairingModeResponse, KeyFobsPairingModeHandler>()
                    .AddDeviceHandler<RadioHidStateRequest, Result<RadioHidState>, RadioHidStateHandler>()
                    .AddDeviceHandler<ServiceModeRequest, Result, ServiceModeHandler>()
                    .AddDeviceHandler<IgnoreButtonRequest, IgnoreButtonResponse, IgnoreButtonHandler>()
                    .AddDeviceHandler<SosButtonRequest, Result, SosButtonHandler>()
                    .AddDeviceHandler<UserWarningButtonRequest, Result<UserWarningButtonResponse>, UserWarningButtonHandler>()
                    .AddDeviceHandler<UserAlternativeServiceButtonRequest, Result<UserAlternativeServiceButtonResponse>, UserAlternativeServiceButtonHandler>()
                    .AddDeviceHandler<DFUModeSwitchRequest, Result, DFUModeSwitchHandler>()
                    .AddDeviceHandler<AutostartDataRequest, Result<AutostartDataResponse>, AutostartDataHandler>()
                    .AddDeviceHandler<AutostartResetDataRequest, Result<AutostartDataFlags>, AutostartResetDataHandler>()
                    .AddDeviceHandler<RemoteAutostartTrainingRequest, Result, RemoteAutostartTrainingHandler>()
                    .AddDeviceHandler<KeyCalculateRequest, Result, KeyCalculateHandler>()
                    .AddDeviceHandler<CarConfigurationRequest, Result<CarConfigurationResponse>, CarConfigurationHandler>()
                    .AddDeviceHandler<GetBatteryEmergencyLevelRequest, Result<BatteryEmergencyLevel>, GetBatteryEmergencyLevelHandler>()
                    .AddDeviceHandler<SetBatteryEmergencyLevelRequest, Result, SetBatteryEmergencyLevelHandler>()
                    .AddDeviceHandler<SetRadioPowerRequest, Result, SetRadioPowerHandler>()
                    .AddDeviceHandler<TisSupportRequest, Result, TisSupportHandler>()
                    .AddDeviceHandler<TisListeningRequest, Result, TisListeningHandler>();
        });
    }

    /// <summary>
    /// AddHandler and AddDeviceHandler differ only in the behavior type wrapped around the handler.
    /// </summary>
    private static IServiceCollection AddHandler<TQuery, TResponse, THandler>(this IServiceCollection services)
        where TQuery : IQuery<TResponse>
        where THandler : class, IQueryHandler<TQuery, TResponse>
        => services.AddQueryHandler<TQuery, TResponse, THandler, DefaultQueryBehavior<THandler, TQuery, TResponse>>();

    /// <summary>
    /// The same generic constraints as AddHandler, so any query handler can be moved between the
    /// two lists unchanged.
    /// </summary>
    private static IServiceCollection AddDeviceHandler<TQuery, TResponse, THandler>(this IServiceCollection services)
        where TQuery : IQuery<TResponse>
        where THandler : class, IQueryHandler<TQuery, TResponse>
        => services.AddQueryHandler<TQuery, TResponse, THandler, IglaCentralDispatcherBehavior<THandler, TQuery, TResponse>>();

    /// <summary>
    /// Hands a notification to the broker of its type, so the mediator's subscribers get it.
    /// </summary>
    private sealed class BrokerNotificationHandler<TNotification>(INotificationBroker<TNotification> broker) : INotificationHandler<TNotification>
        where TNotification : INotification
    {
        /// <summary>
        /// Passes the token on with default options and returns the broker's own ValueTask without
        /// awaiting it.
        /// </summary>
        public ValueTask HandleAsync(TNotification notification, CancellationToken ct = default)
            => broker.NotifyAsync(notification, AsyncNotificationOptions.Defaults, ct);
    }
}
