/*
 * Supplies the UIMP-specific steps of a platform flashing run, each as an override that handles
 * one stage and reports Success, Failure or Interrupted. Every command is sent from the PC to the
 * NRF part of the session's device. Entering the bootloader queries system info and reboots only a
 * device that is running its application. Erase, write and CRC each wrap one command. The final
 * stage switches the NRF mode back, reboots into the application unless flashing failed, and
 * disconnects. Devices with an NRF at version (0x07, 0x09) or later get a mode change to single
 * mode on entry and to open mode on exit.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands.UIMP.Flashing;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol.Parameters;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;
using IglaLib;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

internal sealed class GenericPlatformXFlashingService : BasePlatformXFlashingService
{
    // Параметры для обработчиков смены режима
    private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedSingleArg = new()
    {
        Input = CMD_NRF_ID_MODE.CMD_NRF_ID_MODE_SINGLE,
        DeviceTimings = DeviceTimings.Default
    };

    private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedOpenArg = new()
    {
        Input = CMD_NRF_ID_MODE.CMD_NRF_ID_MODE_OPEN,
        DeviceTimings = DeviceTimings.Default
    };

    public GenericPlatformXFlashingService(MediatorService mediator, IglaConnectionManager connectionManager)
        : base(mediator, connectionManager) { }

    protected override async ValueTask<StageResult> OnJumpToBootloaderAsync(IglaSession session, CancellationToken cancellationToken)
    {
        IglaDevice device = session.Device;
        DeviceTypeIdentity deviceType = device.NRFDeviceType;
        FirmwareNumericVersion nrfVersion = device.NRFVersionProperty.Value;

        // 1. Попытка переключиться в bootloader
        var statusResult = await RequestSystemInfoAsync(session, cancellationToken)
            .ConfigureAwait(continueOnCapturedContext: false);

        // A cancellation ends the stage as Interrupted; any other outcome goes on to the status
        // check.
        if (statusResult.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        // Success is the starting value, so a device that is not in application mode skips the
        // reboot and goes straight to the mode check.
        StageResult currentStageResult = StageResult.Success;

        // Если устройство в режиме приложения, перезагружаем его в bootloader
        if (statusResult.Value == SystemInfoStatus.Application)
        {
            currentStageResult = await RequestResetAsync(
                session,
                RebootStatus.RequestBootloaderMode,
                cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        }

        // 2. Особый случай: смена режима для устройств с NRF
        if (currentStageResult == StageResult.Success &&
            !deviceType.IsDeviceWithoutNRF() &&
            nrfVersion.GreatherOrEqualsTo(0x07, 0x09))
        {
            // The mode change is awaited, but its outcome does not affect the stage result.
            await session.ModeChangedAsync(ModeChangedSingleArg, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        return currentStageResult;
    }

    protected override async ValueTask<StageResult> OnEraseFlashAsync(
        IglaSession session,
        EraseFlashData eraseFlashData,
        CancellationToken cancellationToken)
    {
        // Erase gets a 15 s reply timeout, 1 s between tries and a retry limit of 2, instead of
        // the DeviceTimings.Default used by the mode arguments.
        var args = new CommandArguments<EraseFlashData>
        {
            Input = eraseFlashData,
            MaxRetryCount = 2,
            DeviceTimings = new DeviceTimings
            {
                WaitResponseTimeout = TimeSpan.FromSeconds(15),
                WaitBeforeNextTry = TimeSpan.FromSeconds(1)
            }
        };

        var command = new EraseFlash21UIMPCommand(session.Device);
        var result = await command.ExecuteAsync(args, new SessionParameters(SourcePart.Pc, DestinationPart.Nrf), cancellationToken);

        // Cancellation is checked first so that it maps to Interrupted rather than Failure; any
        // other unsuccessful result is Failure.
        return result.ErrorIs<OperationCanceledException>() ? StageResult.Interrupted :
               result.IsSuccess ? StageResult.Success :
               StageResult.Failure;
    }

    protected override async ValueTask<StageResult> OnWriteFirmwareAsync(
        IglaSession session,
        WriteFlashData writeFlashData,
        CancellationToken cancellationToken)
    {
        // Only the input is set, so retries and timings are whatever CommandArguments provides by
        // default.
        var args = new CommandArguments<WriteFlashData>
        {
            Input = writeFlashData
        };

        var command = new WriteFlash21UIMPCommand(session.Device);
        var result = await command.ExecuteAsync(args, new SessionParameters(SourcePart.Pc, DestinationPart.Nrf), cancellationToken);

        // Unlike erase and CRC, this stage tests IsFailed, so it reports Success whenever the
        // result is not marked as failed.
        return result.ErrorIs<OperationCanceledException>() ? StageResult.Interrupted :
               result.IsFailed ? StageResult.Failure :
               StageResult.Success;
    }

    protected override async ValueTask<StageResult> OnWriteCRCAsync(
        IglaSession session,
        CRCData<uint> crcData,
        CancellationToken cancellationToken)
    {
        // The CRC request uses a fresh CRCData that holds the same start address, end address and
        // CRC.
        var args = new CommandArguments<CRCData<uint>>
        {
            Input = new CRCData<uint>(crcData.StartAddress, crcData.EndAddress, crcData.CRC)
        };

        var command = new CalcCRC21UIMPCommand(session.Device);
        var result = await command.ExecuteAsync(args, new SessionParameters(SourcePart.Pc, DestinationPart.Nrf), cancellationToken);

        return result.ErrorIs<OperationCanceledException>() ? StageResult.Interrupted :
               result.IsSuccess ? StageResult.Success :
               StageResult.Failure;
    }

    protected override async ValueTask<StageResult> OnRequestSaveDisconnectAsync(
        IglaSession session,
        bool flashingFailed,
        CancellationToken cancellationToken)
    {
        IglaDevice device = session.Device;
        DeviceTypeIdentity deviceType = device.NRFDeviceType;
        FirmwareNumericVersion nrfVersion = device.NRFVersionProperty.Value;

        // Особый случай: смена режима перед перезагрузкой для устройств с NRF
        if (!deviceType.IsDeviceWithoutNRF() && nrfVersion >= (0x07, 0x09))
        {
            // On exit the mode is set to open, under the same device and version condition as the
            // switch to single mode on entry.
            await session.ModeChangedAsync(ModeChangedOpenArg, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        // Если не было ошибок - запросить перезагрузку
        if (!flashingFailed)
        {
            // After a failed flash, no reboot into the application is requested; the device is
            // only disconnected.
            await RequestResetAsync(session, RebootStatus.RequestApplicationMode, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        // Отключиться
        await session.Device.LowLevelDevice.DisconnectAsync();

        // The stage reports Success once the disconnect completes; the reboot's result is not used
        // here.
        return StageResult.Success;
    }

    // UIMP-специфичные операции

    private static async ValueTask<StageResult> RequestResetAsync(
        [NotNull] IglaSession session,
        RebootStatus status,
        CancellationToken cancellationToken)
    {
        // Reboot requests are retried up to 2 times, and the target mode comes from the status
        // argument.
        var args = new CommandArguments<RebootData>
        {
            MaxRetryCount = 2,
            Input = new RebootData(status)
        };

        var command = new RebootUIMPCommand(session.Device, isFSDevice: false);

        var result = await command.ExecuteAsync(
            args,
            new SessionParameters(SourcePart.Pc, DestinationPart.Nrf),
            cancellationToken);

        // The result is Interrupted only when it failed with a cancellation; otherwise IsSuccess
        // decides between Success and Failure.
        return result.IsFailed && result.ErrorIs<OperationCanceledException>()
            ? StageResult.Interrupted
            : result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    private static async ValueTask<Result<SystemInfoStatus>> RequestSystemInfoAsync(
        [NotNull] IglaSession session,
        CancellationToken cancellationToken)
    {
        // System info is retried up to 5 times, more than any other command here. The raw Result
        // is returned so the caller can see both the status and any cancellation.
        var args = new CommandArguments
        {
            MaxRetryCount = 5
        };

        var command = new SystemInfoUIMPCommand(session.Device);

        var result = await command.ExecuteAsync(
            args,
            new SessionParameters(SourcePart.Pc, DestinationPart.Nrf),
            cancellationToken);

        return result;
    }
}
