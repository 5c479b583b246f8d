/*
 * Routes each device command to one of two protocol implementations, chosen by the hardware family
 * of the attached device. Every command method first checks the cancellation token and, if it is
 * already cancelled, returns a cancelled Result without touching the device. Otherwise it reads
 * Device.NRFDeviceType: devices for which IsUIMP20DeviceType() returns false go to the V1/V10
 * method, and the rest go to the V2/V20 method. The two alternative-service button methods skip
 * that check and always use V2, and GetSTMVersionAsync builds a settings read and lets
 * GetParamAsync do the routing. Device, OverrideDestType, OverrideSourceCode and the logger are
 * shared instance state, and Device must be assigned before any routing or connection method runs.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Extensions;

using Author.GlobalConf;

using IglaLib;
using HexLib;

using Microsoft.Extensions.Logging;

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

#pragma warning disable CA2022 // Avoid inexact read with 'Stream.Read'
#pragma warning disable S125   // Sections of code should not be commented out

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

/// <summary>
/// Represents session with sending, receiving confirmation and handling errors. Can contain the communication result with an error code.
/// </summary>
internal partial class IglaSession
{
  private const int DefaultConnectionTimeoutForReconnect = 5000;
  private const int DefaultRetryCount = 2;
  private const int ReadDeviceInfoMicroPause = 10;

  /// <summary>
  /// Never null after construction, because the constructor throws when no logger is given.
  /// </summary>
  private readonly ILogger logger;

  /// <summary>
  /// May be null when the one-argument constructor was used. Every routing method reads
  /// Device.NRFDeviceType right after the cancellation check, so a null Device causes a
  /// NullReferenceException unless the token was already cancelled.
  /// </summary>
  public IglaDevice Device { get; set; }

  /// <summary>
  /// Nullable and not assigned here, so it stays null until a caller sets it.
  /// </summary>
  public DEST_CODE? OverrideDestType { get; set; }

  /// <summary>
  /// Starts as ILowLevelDevice.ClientSourceCode and can be replaced per session by the caller.
  /// </summary>
  public SOURCE_CODE OverrideSourceCode { get; set; } = ILowLevelDevice.ClientSourceCode;

  /// <summary>
  /// Chains to the two-argument constructor with a null device, so Device has to be set through its
  /// property before use.
  /// </summary>
  public IglaSession(ILogger logger) : this(null, logger) { }

  public IglaSession(IglaDevice device, ILogger logger)
  {
    this.Device = device;
    // Only the logger is checked for null here; the device is stored as given, including null.
    this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
  }

  /// <summary>
  /// Forwards straight to the low-level device with no cancellation check, so it needs a non-null
  /// Device.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ValueTask<Result> DisconnectAsync() => this.Device.LowLevelDevice.DisconnectAsync();

  /// <summary>
  /// Both forceReconnect and the token go to the low-level device unchanged, and this session adds
  /// no retry or timeout of its own.
  /// </summary>
  [MethodImpl(MethodImplOptions.AggressiveInlining)]
  public ValueTask<Result> ReconnectAsync(bool forceReconnect = false, CancellationToken cancellationToken = default) =>
    this.Device.LowLevelDevice.ReconnectAsync(forceReconnect, cancellationToken);

  #region JumpToBootloader

  /// <summary>
  /// Entry point for the bootloader jump. The typed arguments are passed on unchanged, and only the
  /// chosen version method uses them.
  /// </summary>
  public ValueTask<Result> JumpToBootloader(CommandArguments<JumpToBootloaderData> argument, CancellationToken cancellationToken)
  {
    // The check comes before any device access, so a cancelled call can never send a partial
    // request to the hardware.
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Jump to bootloader request has been cancelled", cancellationToken);

    // A false result from IsUIMP20DeviceType selects the V1 path. Any device type the extension
    // does not recognise as UIMP20 therefore ends up on V1.
    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return JumpToBootloaderV1(argument, cancellationToken);

    return JumpToBootloaderV2(argument, cancellationToken);
  }

  #endregion JumpToBootloader

  #region STM Reset

  /// <summary>
  /// Same pattern as the bootloader jump: cancellation first, then V1 or V2 by device type, with
  /// the reboot data passed through.
  /// </summary>
  public ValueTask<Result> StmResetAsync(CommandArguments<RebootData> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("STM reset request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.StmResetV1Async(argument, cancellationToken);

    return this.StmResetV2Async(argument, cancellationToken);
  }

  #endregion STM Reset

  #region ERASE FLASH

  /// <summary>
  /// The versioned targets here are named V10 and V20 instead of V1 and V2, but they are split by
  /// the same IsUIMP20DeviceType test.
  /// </summary>
  public ValueTask<Result> EraseFlashAsync(CommandArguments<EraseFlashData> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Erase flash request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return EraseFlashAsyncV10(argument, cancellationToken);

    return EraseFlashAsyncV20(argument, cancellationToken);
  }

  #endregion ERASE FLASH

  #region WRITE FLASH

  /// <summary>
  /// Routes a flash write. Checking and splitting the payload is left to the chosen implementation,
  /// because nothing is checked here beyond cancellation.
  /// </summary>
  public ValueTask<Result> WriteFlashAsync(CommandArguments<WriteFlashData> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Write flash request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return WriteFlashAsyncV10(argument, cancellationToken);

    return WriteFlashAsyncV20(argument, cancellationToken);
  }

  #endregion WRITE FLASH

  #region WRITE CRC

  /// <summary>
  /// The CRC payload is typed as ushort, so a 16-bit value reaches both WriteCRCAsyncV10 and
  /// WriteCrcAsyncV20.
  /// </summary>
  public ValueTask<Result> WriteCrcAsync(CommandArguments<CRCData<ushort>> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Write CRC request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.WriteCRCAsyncV10(argument, cancellationToken);

    return this.WriteCrcAsyncV20(argument, cancellationToken);
  }

  #endregion WRITE CRC

  #region NRF Info

  /// <summary>
  /// Asynchronously requests information about the NRF device using the specified command arguments.
  /// </summary>
  /// <param name="arguments">The command arguments used to configure the NRF state request. Cannot be null.</param>
  /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
  /// <returns>A task that represents the asynchronous operation. The task result contains the current NRF state, or indicates failure
  /// if the device is not connected.</returns>
  public ValueTask<Result<CMD_NRF_ID_MODE>> GetNRFStateAsync(CommandArguments arguments, CancellationToken cancellationToken)
  {
    // The generic Cancelled overload keeps the return type as Result<CMD_NRF_ID_MODE>, so callers
    // get a typed result even when the call is cancelled.
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<CMD_NRF_ID_MODE>("NRF State request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetNRFStateV1Async(arguments, cancellationToken);

    return this.GetNRFStateV2Async(arguments, cancellationToken);
  }

  /// <summary>
  /// Returns the NRF revision as a DateTime.
  /// </summary>
  public ValueTask<Result<DateTime>> GetNRFRevisionAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<DateTime>("NRF revision request has been cancelled", cancellationToken);

    // For devices that are not UIMP20, the revision comes from GetNRFRevisionFromServiceAsync,
    // which receives only the token, so this branch ignores the retry and timeout values in
    // argument.
    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetNRFRevisionFromServiceAsync(cancellationToken);

    return this.GetNrfRevisionV2Async(argument, cancellationToken);
  }

  #endregion NRF Info

  #region STM Info

  /// <summary>
  /// Asynchronously retrieves the current system state from the device.
  /// </summary>
  /// <param name="argument">The command arguments for the device. Cannot be <see langword="null"/> or empty.</param>
  /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
  /// <returns>A task that represents the asynchronous operation. The result contains the current system state of the device.</returns>
  public ValueTask<Result<SystemInfoStatus>> GetSTMStateAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    // Cancellation is reported as Result<SystemInfoStatus>, matching the type of the successful
    // result.
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<SystemInfoStatus>("STM state request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetSTMStateV1Async(argument, cancellationToken);

    return this.GetStmStateV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Has no device-type branch of its own. It builds an STM settings read and depends on
  /// GetParamAsync to pick V1 or V2.
  /// </summary>
  public async ValueTask<Result<FirmwareNumericVersion>> GetSTMVersionAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<FirmwareNumericVersion>("STM version request has been cancelled", cancellationToken);

    // The destination is always DEST_STM and the parameter is always PARAM_FAM_VERSIONS, while
    // MaxRetryCount and Timeout are copied from the caller's arguments.
    var request = new SettingReadRequest { Destination = DEST_CODE.DEST_STM, Parameter = PARAM_ID.PARAM_FAM_VERSIONS, MaxRetryCount = argument.MaxRetryCount, Timeout = argument.Timeout };

    // Calling the public GetParamAsync means the token is checked a second time there and the
    // device-type routing happens there.
    var response = await this.GetParamAsync(request, cancellationToken);
    // Any failed read, including a cancelled one, is turned into
    // FirmwareNumericVersion.InvalidVersion and returned as the value, so the caller does not
    // receive the error details.
    if (response.IsFailed)
      return FirmwareNumericVersion.InvalidVersion;

    // The version is parsed from byte index 1 onward, so the first byte of the response data is
    // skipped. For example, a 5-byte Data array gives FromData a 4-byte span.
    return FirmwareNumericVersion.FromData(response.Value.Data.AsSpan(1));
  }

  /// <summary>
  /// STM revision follows the usual split. Unlike the NRF revision, both branches here receive the
  /// caller's argument.
  /// </summary>
  public ValueTask<Result<DateTime>> GetSTMRevisionAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<DateTime>("STM revision request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetSTMRevisionV1Async(argument, cancellationToken);

    return this.GetStmRevisionV2Async(argument, cancellationToken);
  }

  #endregion STM Info

  #region DeviceInfo

  /// <summary>
  /// Returns the descriptor name as a string from the V1 or V2 implementation chosen by device
  /// type.
  /// </summary>
  public ValueTask<Result<string>> GetDescriptorNameAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<string>("Desription name request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetDescriptorNameV1Async(argument, cancellationToken);

    return this.GetDescriptorNameV2Async(argument, cancellationToken);
  }

  public ValueTask<Result<string>> GetManufactoryInfoAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    // The only cancellation result in this class built without a message. It uses the token-only
    // overload of Result.Cancelled<string>.
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<string>(cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetManufactoryInfoV1Async(argument, cancellationToken);

    return this.GetManufactoryInfoV2Async(argument, cancellationToken);
  }

  #endregion DeviceInfo

  #region Cross platform

  /// <summary>
  /// Asynchronously retrieves the setting for the specified parameter from the device.
  /// </summary>
  /// <param name="argument">The parameter specifying which setting to retrieve. Contains the parameter identifier and related options.
  /// Cannot be null.</param>
  /// <param name="cancellationToken">A cancellation token that can be used to cancel the asynchronous operation.</param>
  /// <returns>A task that represents the asynchronous operation. The result contains the setting value for the specified
  /// parameter.</returns>
  public ValueTask<Result<SettingReadResponse>> GetParamAsync(SettingReadRequest argument, CancellationToken cancellationToken)
  {
    // The cancellation message includes the destination and parameter from the request, so a log
    // line shows which setting was skipped.
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<SettingReadResponse>($"Get param request for [{argument.Destination}]:[{argument.Parameter}] has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return GetParamV1Async(argument, cancellationToken);

    return GetParamV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Generic counterpart for typed reads. The same SettingReadRequest&lt;T&gt; object goes to
  /// GetParamV1Async&lt;T&gt; or GetParamV2Async&lt;T&gt;, and T carries through to the response
  /// type.
  /// </summary>
  public ValueTask<Result<SettingReadResponse<T>>> GetParamAsync<T>(SettingReadRequest<T> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<SettingReadResponse<T>>($"Get param request for [{argument.Destination}]:[{argument.Parameter}] has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.GetParamV1Async<T>(argument, cancellationToken);

    return this.GetParamV2Async<T>(argument, cancellationToken);
  }

  /// <summary>
  /// Untyped settings write. The request is passed as is, and the versioned method builds the write
  /// response.
  /// </summary>
  public ValueTask<Result<SettingWriteResponse>> SetParamAsync(SettingWriteRequest argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<SettingWriteResponse>($"Set param request for [{argument.Destination}]:[{argument.Parameter}] has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return SetParamV1Async(argument, cancellationToken);

    return SetParamV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// The struct constraint applies only to the typed write; the typed read above has no constraint
  /// on T.
  /// </summary>
  public ValueTask<Result<SettingWriteResponse<T>>> SetParamAsync<T>(SettingWriteRequest<T> argument, CancellationToken cancellationToken)
    where T : struct
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<SettingWriteResponse<T>>($"Set param request for [{argument.Destination}]:[{argument.Parameter}] has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.SetParamV1Async(argument, cancellationToken);

    return this.SetParamV2Async(argument, cancellationToken);
  }

  #endregion Cross platform

  #region Ingore Buttons

  /// <summary>
  /// Clears the ignore-button list on the device, with V1 or V2 chosen by device type.
  /// </summary>
  public ValueTask<Result> IgnoreButtonClearAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Clear ignore button list request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.IgnoreButtonClearV1Async(argument, cancellationToken);

    return this.IgnoreButtonClearV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// The only ignore-button command that returns a value: an int from the V1 or V2 learning-start
  /// method.
  /// </summary>
  public ValueTask<Result<int>> IgnoreButtonStartAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled<int>("Start ignore button list recording request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.IgnoreButtonLearningStartV1Async(argument, cancellationToken);

    return this.IgnoreButtonLearningStartV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Stops recording the ignore-button list. It routes to the learning-stop implementations, with
  /// the same V1/V2 split as start.
  /// </summary>
  public ValueTask<Result> IgnoreButtonStopAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Stop ignore button list recording request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.IgnoreButtonLearningStopV1Async(argument, cancellationToken);

    return this.IgnoreButtonLearningStopV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Status is returned as a plain Result with no payload, so any status detail has to be carried
  /// in the success or failure state.
  /// </summary>
  public ValueTask<Result> IgnoreButtonStatusAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Ignore button command status request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.IgnoreButtonLearningStatusV1Async(argument, cancellationToken);

    return this.IgnoreButtonLearningStatusV2Async(argument, cancellationToken);
  }

  #endregion Ingore Buttons

  #region Remove All Tags commands

  /// <summary>
  /// Maps to the versioned keyfob removal methods, even though the public name speaks of tags.
  /// </summary>
  public ValueTask<Result> RemoveAllTagsAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Remove all keyfobs request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.RemoveAllKeyFobsV1Async(argument, cancellationToken);

    return this.RemoveAllKeyFobsV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Removes all phones from the device through the version method chosen by device type.
  /// </summary>
  public ValueTask<Result> RemoveAllPhonesAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Remove all phones request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.RemoveAllPhonesV1Async(argument, cancellationToken);

    return this.RemoveAllPhonesV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Removes all siren entries. The argument is not checked here and is passed on unchanged.
  /// </summary>
  public ValueTask<Result> RemoveAllSirenAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Remove all siren request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.RemoveAllSirenV1Async(argument, cancellationToken);

    return this.RemoveAllSirenV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Removes all relay entries through the V1 or V2 method.
  /// </summary>
  public ValueTask<Result> RemoveAllRelayAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Remove all relay request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.RemoveAllRelayV1Async(argument, cancellationToken);

    return this.RemoveAllRelayV2Async(argument, cancellationToken);
  }

  #endregion Remove All Tags commands

  #region Change Mode commands

  /// <summary>
  /// Sends the mode changed command to the device.
  /// Required for device to stop all training modes.
  /// </summary>
  /// <param name="argument">Command argument.</param>
  public ValueTask<Result> ModeChangedAsync(CommandArguments<CMD_NRF_ID_MODE> argument, CancellationToken cancellationToken)
  {
    // The target mode comes in through the typed CommandArguments<CMD_NRF_ID_MODE>, and the same
    // enum is returned by GetNRFStateAsync.
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("NRF mode change request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.ModeChangedV1Async(argument, cancellationToken);

    return this.ModeChangedV2Async(argument, cancellationToken);
  }

  #endregion Change Mode commands

  #region Training commands

  /// <summary>
  /// Starts SOS button training through the V1 or V2 method, chosen the same way as the other
  /// commands.
  /// </summary>
  public ValueTask<Result> SosButtonTrainingAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("SOS button traning request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return SosButtonTrainingV1Async(argument, cancellationToken);

    return SosButtonTrainingV2Async(argument, cancellationToken);
  }

  #endregion Training commands

  #region Reset settings

  /// <summary>
  /// Resets the NRF side and ResetSTMSettingsAsync resets the STM side. Both take the same
  /// ResetSettingsData payload but route to separate implementations.
  /// </summary>
  public ValueTask<Result> ResetNRFSettingsAsync(CommandArguments<ResetSettingsData> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Reset settings request for NRF has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.ResetNRFSettingsV1Async(argument, cancellationToken);

    return this.ResetNRFSettingsV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Same shape as the NRF reset, with the STM-specific V1 and V2 methods.
  /// </summary>
  public ValueTask<Result> ResetSTMSettingsAsync(CommandArguments<ResetSettingsData> argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Reset settings request for STM has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.ResetSTMSettingsV1Async(argument, cancellationToken);

    return this.ResetSTMSettingsV2Async(argument, cancellationToken);
  }

  #endregion Reset settings

  #region Auto start

  /// <summary>
  /// Starts autostart learning, with V1 or V2 chosen by device type.
  /// </summary>
  public ValueTask<Result> AutostartLearningAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("Autostart training request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.AutostartLearningV1Async(argument, cancellationToken);

    return this.AutostartLearningV2Async(argument, cancellationToken);
  }

  #endregion Auto start

  #region User warning

  /// <summary>
  /// Starts user warning button training. The argument passes unchanged to the chosen version.
  /// </summary>
  public ValueTask<Result> UserWarningButtonTrainingAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("User warning button training request has been cancelled", cancellationToken);

    if (!this.Device.NRFDeviceType.IsUIMP20DeviceType())
      return this.UserWarningButtonTrainingV1Async(argument, cancellationToken);

    return this.UserWarningButtonTrainingV2Async(argument, cancellationToken);
  }

  #endregion User warning

  #region User alternative service

  /// <summary>
  /// No device-type check here: after the cancellation check the V2 implementation is always
  /// called, whatever the device type.
  /// </summary>
  public ValueTask<Result> UserAlternativeServiceButtonTrainingAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("User alternative service button training request has been cancelled", cancellationToken);

    return this.UserAlternativeServiceButtonTrainingV2Async(argument, cancellationToken);
  }

  /// <summary>
  /// Also always goes to V2. Its cancellation message is the same text as the training method's, so
  /// logs cannot tell the two apart on cancellation.
  /// </summary>
  public ValueTask<Result> UserAlternativeServiceButtonCleaningAsync(CommandArguments argument, CancellationToken cancellationToken)
  {
    if (cancellationToken.IsCancellationRequested)
      return Result.Cancelled("User alternative service button training request has been cancelled", cancellationToken);

    return this.UserAlternativeServiceButtonCleaningV2Async(argument, cancellationToken);
  }

  #endregion User alternative service
}
