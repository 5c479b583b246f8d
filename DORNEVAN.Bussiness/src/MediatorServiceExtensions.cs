using System.Net.NetworkInformation;
using DORNEVAN.Bussiness.Api.AppUpdate;
using DORNEVAN.Bussiness.Api.AppUpdate.Handlers;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Api.Firmware;
using DORNEVAN.Bussiness.Api.Firmware.Handlers;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;
using DORNEVAN.Mediator;
using HexLib.Binary;
using IglaLib;
using IglaLib.StmX;

namespace DORNEVAN.Bussiness;

/// <summary>
/// The requests the app (DORNEVAN.Presentation.Wpf) sends, one typed call each: the handlers are internal, so the app
/// reaches them only through these. A failed Result becomes the response the screen reads.
/// </summary>
public static class MediatorServiceExtensions
{
    /// <summary>The key of the device's hardware revision in CheckFirmwareRequirementsRequest.Parameters.</summary>
    private const string HardwareRevisionParameter = "igla.parameters.hwrevision";

    #region Update

    /// <summary>
    /// The Result is not inspected, so the caller gets the same empty response whether cleanup
    /// succeeded or failed.
    /// </summary>
    public static async ValueTask<CleanupUpdateResponse> CleanupUpdateAsync(this MediatorService self, CancellationToken ct = default)
    {
        await self.QueryAsync<CleanupUpdateRequest, Result, CleanupUpdateHandler, DefaultQueryBehavior<CleanupUpdateHandler, CleanupUpdateRequest, Result>>(CleanupUpdateRequest.Default, ct);
        return new CleanupUpdateResponse();
    }

    /// <summary>
    /// An unreachable repository gives an UpdateInfo of version 0, which is never newer.
    /// </summary>
    public static async ValueTask<CheckLatestVersionAvailableResponse> CheckLastestVersionAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.QueryAsync<CheckLatestVersionAvailableRequest, Result<UpdateInfo>, CheckLatestVersionAvailableHandler,
            DefaultQueryBehavior<CheckLatestVersionAvailableHandler, CheckLatestVersionAvailableRequest, Result<UpdateInfo>>>(CheckLatestVersionAvailableRequest.Default, ct);
        // Any failure, not only an unreachable repository, falls back to the default UpdateInfo
        // here.
        return new CheckLatestVersionAvailableResponse(result ? result.Value! : new UpdateInfo());
    }

    public static async ValueTask<DownloadUpdateResponse> DownloadUpdateAsync(this MediatorService self, UpdateInfo info, CancellationToken ct = default)
    {
        var result = await self.QueryAsync<DownloadUpdateRequest, Result, DownloadUpdateHandler,
            DefaultQueryBehavior<DownloadUpdateHandler, DownloadUpdateRequest, Result>>(new DownloadUpdateRequest(info), ct);
        // Every failure, including cancellation, is reported as HttpError; the error itself is not
        // passed on.
        return new DownloadUpdateResponse(result ? DownloadStatus.Success : DownloadStatus.HttpError);
    }

    public static async ValueTask<ChecksumUpdateFileResponse> CheckUpdateIntegrityAsync(this MediatorService self, UpdateInfo info, CancellationToken ct = default)
    {
        var result = await self.QueryAsync<ChecksumUpdateFileRequest, Result<ChecksumUpdateFileResponse>, ChecksumUpdateFileHandler,
            DefaultQueryBehavior<ChecksumUpdateFileHandler, ChecksumUpdateFileRequest, Result<ChecksumUpdateFileResponse>>>(new ChecksumUpdateFileRequest(info), ct);
        // On failure the screen gets an empty checksum marked as not matching, not an exception.
        return result ? result.Value! : new ChecksumUpdateFileResponse(string.Empty, false);
    }

    public static async ValueTask<InstallUpdateResponse> InstallUpdateAsync(this MediatorService self, UpdateInfo info, CancellationToken ct = default)
    {
        var result = await self.QueryAsync<InstallUpdateRequest, Result, InstallUpdateHandler,
            DefaultQueryBehavior<InstallUpdateHandler, InstallUpdateRequest, Result>>(new InstallUpdateRequest(info), ct);
        // Only IO and access errors map to UnableToCopy. Every other failure, cancellation
        // included, is reported as InvalidArchive.
        return new InstallUpdateResponse(result ? InstallUpdateStatus.Success
            : result.ErrorIs<IOException>() || result.ErrorIs<UnauthorizedAccessException>() ? InstallUpdateStatus.UnableToCopy
            : InstallUpdateStatus.InvalidArchive);
    }

    #endregion

    #region Firmware files

    /// <summary>
    /// The handler's response is returned as it is, with no Result to translate into a status.
    /// </summary>
    public static ValueTask<FirmwareModelResponse> FirmwareModelAsync(this MediatorService self, string path, CancellationToken ct = default)
        => self.QueryAsync<FirmwareModelRequest, FirmwareModelResponse, FirmwareModelHandler,
            DefaultQueryBehavior<FirmwareModelHandler, FirmwareModelRequest, FirmwareModelResponse>>(new FirmwareModelRequest(path), ct);

    /// <summary>
    /// Checks the file against the current device: its hardware revision, when the device told
    /// one (discovery leaves 0 when it could not read it).
    /// </summary>
    public static async ValueTask<CheckFirmwareRequirementsResponse> CheckFirmwareRequirementsAsync(this MediatorService self, string path, CancellationToken ct = default)
    {
        var parameters = new Parameters();
        var device = await self.GetCurrentDevicePropertiesAsync(ct);
        // With no device, or a revision of 0, the parameters stay empty and the check runs without
        // a hardware revision instead of checking against 0.
        if (device is not null && device.HardwareRevisionProperty.Value != 0)
        {
            parameters.Add(HardwareRevisionParameter, device.HardwareRevisionProperty.Value);
        }

        // The device lookup happens first, so this call also waits its turn on the central
        // dispatcher's queue before the file check.
        return await self.CheckFirmwareRequirementsAsync(path, parameters, ct);
    }

    /// <summary>
    /// Lets callers inside this assembly supply their own parameters and skip the device lookup.
    /// </summary>
    internal static ValueTask<CheckFirmwareRequirementsResponse> CheckFirmwareRequirementsAsync(this MediatorService self, string path, Parameters parameters, CancellationToken ct = default)
        => self.QueryAsync<CheckFirmwareRequirementsRequest, CheckFirmwareRequirementsResponse, CheckFirmwareRequirementsHandler,
            DefaultQueryBehavior<CheckFirmwareRequirementsHandler, CheckFirmwareRequirementsRequest, CheckFirmwareRequirementsResponse>>(new CheckFirmwareRequirementsRequest(path, parameters), ct);

    #endregion

    #region Detection, attach, properties

    public static async ValueTask<ScanningForDevicesResponse> StartScanningForDevicesAsync(this MediatorService self, PHY_IFACE iface, bool forcedRestart, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<ScanningForDevicesRequest, Result, ScanningForDevicesHandler>(new ScanningForDevicesRequest(iface, forcedRestart), ct);
        // The interface is echoed back so the screen can tell which scan the result belongs to.
        return new ScanningForDevicesResponse(iface, result);
    }

    public static async ValueTask<StopScanningForDevicesResponse> StopScanningForDevicesAsync(this MediatorService self, CancellationToken ct = default)
    {
        await self.DeviceQueryAsync<StopScanningForDevicesRequest, Result, StopScanningForDevicesHandler>(StopScanningForDevicesRequest.StopCurrent, ct);
        return new StopScanningForDevicesResponse();
    }

    /// <summary>
    /// The session id is the id the attached device has (its address hash); 0 when attaching failed.
    /// </summary>
    public static async ValueTask<AttachToDeviceResponse> AttachToDeviceAsync(this MediatorService self, PHY_IFACE iface, PhysicalAddress address, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<AttachToDeviceRequest, Result, AttachToDeviceHandler>(new AttachToDeviceRequest(iface, address), ct);
        // PhysicalAddress hashes its bytes, so attaching to the same address again gives the same
        // session id.
        return new AttachToDeviceResponse(result, result ? address.GetHashCode() : 0);
    }

    public static async ValueTask<DetachFromDeviceResponse> DetachFromCurrentDeviceAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<DetachFromDeviceRequest, Result, DetachFromDeviceHandler>(DetachFromDeviceRequest.Current, ct);
        // The Result goes back as it is, so a failed detach reaches the screen with its error.
        return new DetachFromDeviceResponse(result);
    }

    /// <summary>null when no device is attached.</summary>
    public static async ValueTask<IDeviceProperties?> GetCurrentDevicePropertiesAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<DevicePropertiesRequest, Result<IDeviceProperties>, DevicePropertiesHandler>(DevicePropertiesRequest.Default, ct);
        // Any failed query gives null, so a caller cannot tell a missing device from a failed
        // read.
        return result ? result.Value : null;
    }

    public static async ValueTask<DeviceCapabilitiesResponse> GetCurrentDeviceCapabilitiesAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<DeviceCapabilitiesRequest, Result<DeviceCapabilitiesResponse>, DeviceCapabilitiesHandler>(DeviceCapabilitiesRequest.Default, ct);
        // On failure the screen sees a device with no capabilities, not an error.
        return result ? result.Value! : DeviceCapabilitiesResponse.NoCaps;
    }

    public static async ValueTask<DeviceReloadInfoResponse> ReloadInfoAsync(this MediatorService self, CancellationToken ct = default)
    {
        // Always reloads everything. Cancellation is the only error told apart from other
        // failures.
        var result = await self.DeviceQueryAsync<DeviceReloadInfoRequest, Result, DeviceReloadInfoHandler>(new DeviceReloadInfoRequest(DeviceReloadFlags.ReloadAll), ct);
        return new DeviceReloadInfoResponse(result ? DeviceReloadInfoStatus.Success
            : result.ErrorIs<OperationCanceledException>() ? DeviceReloadInfoStatus.Cancelled
            : DeviceReloadInfoStatus.Failure);
    }

    #endregion

    #region Settings

    /// <summary>A failed read throws its error.</summary>
    public static async ValueTask<ProtocolGetSetParamResponse> GetParamAsync(this MediatorService self, DEST_CODE node, PARAM_ID paramId, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<ProtocolGetParamRequest, Result<ProtocolGetSetParamResponse>, ProtocolGetParamHandler>(new ProtocolGetParamRequest(node, paramId), ct);
        // The caller gets the exception itself instead of a failed Result.
        return result ? result.Value! : throw result.Exception!;
    }

    /// <summary>A failed write throws its error.</summary>
    public static async ValueTask<ProtocolGetSetParamResponse> SetParamAsync(this MediatorService self, DEST_CODE node, PARAM_ID paramId, byte[] data, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<ProtocolSetParamRequest, Result<ProtocolGetSetParamResponse>, ProtocolSetParamHandler>(new ProtocolSetParamRequest(node, paramId, data), ct);
        // Same rule as GetParamAsync: the error is thrown, not returned.
        return result ? result.Value! : throw result.Exception!;
    }

    /// <summary>
    /// Restarts the device into its application and waits until it is back.
    /// </summary>
    public static async ValueTask<ProtocolStmResetResponse> StmResetAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<ProtocolStmResetRequest, Result, ProtocolStmResetHandler>(
            new ProtocolStmResetRequest(RebootStatus.RequestApplicationMode, DeviceTimings.Default, true), ct);
        // Cancellation and timeout map to receive statuses that still carry
        // ProtocolStatusCode.Success. Any other failure gives a plain false.
        return result ? new ProtocolStmResetResponse(true)
            : result.ErrorIs<OperationCanceledException>() ? new ProtocolStmResetResponse(RxOperationStatus.ErrorUserInterrupt, ProtocolStatusCode.Success)
            : result.ErrorIs<TimeoutException>() ? new ProtocolStmResetResponse(RxOperationStatus.ErrorPacketLost, ProtocolStatusCode.Success)
            : new ProtocolStmResetResponse(false);
    }

    #endregion

    #region Flashing

    /// <summary>binaries is the whole .xbin file, as the firmware model holds it.</summary>
    public static ValueTask<Result> FlashDeviceStmXAsync(this MediatorService self, HeaderSection header, MetadataSection metadata, byte[] binaries, CancellationToken ct = default)
        => self.DeviceQueryAsync<FlashDeviceStmXRequest, Result, FlashDeviceStmXHandler>(new FlashDeviceStmXRequest(header, metadata, new XBinBinaries(header, binaries)), ct);

    /// <summary>
    /// The Result is returned unchanged; the caller decides how to show a failed flash.
    /// </summary>
    public static ValueTask<Result> FlashDeviceClassicAsync(this MediatorService self, STMFirmwareInfo info, IntelHexBinaries binaries, CancellationToken ct = default)
        => self.DeviceQueryAsync<FlashDeviceClassicRequest, Result, FlashDeviceClassicHandler>(new FlashDeviceClassicRequest(info, binaries), ct);

    #endregion

    #region Advanced options

    public static async ValueTask<ResetUserSettingsResponse> ResetUserSettingsAsync(this MediatorService self, TimeSpan timeout, ResetUserSettingsFlags flags, CancellationToken ct = default)
    {
        // This is a numeric cast between two enums, so ResetUserSettingsFlags and
        // ResetDeviceSettingsFlags must keep the same values.
        var result = await self.DeviceQueryAsync<ResetUserSettingsRequest, Result, ResetUserSettingsHandler>(new ResetUserSettingsRequest((ResetDeviceSettingsFlags)flags, timeout), ct);
        return new ResetUserSettingsResponse(result);
    }

    public static ValueTask<KeyFobsPairingModeResponse> KeyFobsPairingModeAsync(this MediatorService self, KeyFobsPairing mode, CancellationToken ct = default)
        => self.DeviceQueryAsync<KeyFobsPairingModeRequest, KeyFobsPairingModeResponse, KeyFobsPairingModeHandler>(new KeyFobsPairingModeRequest(mode), ct);

    /// <summary>Unknown (Incompatible) when the state cannot be read.</summary>
    public static async ValueTask<RadioHidState> RadioHidStateAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<RadioHidStateRequest, Result<RadioHidState>, RadioHidStateHandler>(RadioHidStateRequest.Default, ct);
        // Every failure gives Unknown, whatever the error was.
        return result ? result.Value : RadioHidState.Unknown;
    }

    public static async ValueTask<ServiceModeResponse> ServiceModeAsync(this MediatorService self, ServiceModeType mode, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<ServiceModeRequest, Result, ServiceModeHandler>(new ServiceModeRequest(mode), ct);
        // Only NotSupportedException maps to NotSupported; every other failure, cancellation
        // included, is Error.
        return result ? ServiceModeResponse.Success
            : result.ErrorIs<NotSupportedException>() ? ServiceModeResponse.NotSupported
            : ServiceModeResponse.Error;
    }

    public static ValueTask<IgnoreButtonResponse> IgnoreButtonRequest(this MediatorService self, IgnoreButtonMode mode, CancellationToken ct = default)
        => self.DeviceQueryAsync<IgnoreButtonRequest, IgnoreButtonResponse, IgnoreButtonHandler>(new IgnoreButtonRequest(mode), ct);

    public static async ValueTask<SosButtonResponse> SosButtonAsync(this MediatorService self, SosButtonMode mode, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<SosButtonRequest, Result, SosButtonHandler>(new SosButtonRequest(mode), ct);
        // Same mapping as ServiceModeAsync: NotSupportedException gives NotSupported, anything
        // else Error.
        return result ? SosButtonResponse.Success
            : result.ErrorIs<NotSupportedException>() ? SosButtonResponse.NotSupported
            : SosButtonResponse.Error;
    }

    public static async ValueTask<UserWarningButtonResponse> UserWarningButtonAsync(this MediatorService self, UserWarningButtonMode mode, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<UserWarningButtonRequest, Result<UserWarningButtonResponse>, UserWarningButtonHandler>(new UserWarningButtonRequest(mode), ct);
        // Every failure reports the button as not supported and not available, whatever the error.
        return result ? result.Value! : new UserWarningButtonResponse(UserWarningButtonResult.NotSupported, UserWarningButtonStatus.NotAvailable);
    }

    public static async ValueTask<DFUModeSwitchResponse> DFUModeSwitchAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<DFUModeSwitchRequest, Result, DFUModeSwitchHandler>(DFUModeSwitchRequest.Default, ct);
        // The error is dropped; any failure gives Failure.
        return result ? DFUModeSwitchResponse.Success : DFUModeSwitchResponse.Failure;
    }

    #endregion

    #region Key calculation

    /// <summary>A failed read gives empty data with no flags.</summary>
    public static async ValueTask<AutostartDataResponse> AutostartDataAsync(this MediatorService self, AutostartDataFlags flags, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<AutostartDataRequest, Result<AutostartDataResponse>, AutostartDataHandler>(new AutostartDataRequest(flags), ct);
        // The failed response has no flags and empty arrays, so callers can read it without a null
        // check.
        return result ? result.Value! : new AutostartDataResponse(AutostartDataFlags.None, 0, [], []);
    }

    public static async ValueTask<RemoteAutostartTrainingResponse> AutostartTrainingAsync(this MediatorService self, CancellationToken ct = default)
    {
        var result = await self.DeviceQueryAsync<RemoteAutostartTrainingRequest, Result, RemoteAutostartTrainingHandler>(RemoteAutostartTrainingRequest.Default, ct);
        // Only NotSupportedException maps to NotSupported; every other failure is Error.
        return result ? RemoteAutostartTrainingResponse.Success
            : result.ErrorIs<NotSupportedException>() ? RemoteAutostartTrainingResponse.NotSupported
            : RemoteAutostartTrainingResponse.Error;
    }

    /// <summary>The stages and progress arrive as notifications; the result tells how the run ended.</summary>
    public static ValueTask<Result> KeyCalculateAsync(this MediatorService self, CancellationToken ct = default)
        => self.DeviceQueryAsync<KeyCalculateRequest, Result, KeyCalculateHandler>(new KeyCalculateRequest(), ct);

    #endregion

    /// <summary>Device requests run one at a time on the central dispatcher's queue.</summary>
    private static ValueTask<TResponse> DeviceQueryAsync<TQuery, TResponse, THandler>(this MediatorService self, TQuery request, CancellationToken ct)
        where TQuery : IQuery<TResponse>
        where THandler : IQueryHandler<TQuery, TResponse>
        => self.QueryAsync<TQuery, TResponse, THandler, IglaCentralDispatcherBehavior<THandler, TQuery, TResponse>>(request, ct);
}
