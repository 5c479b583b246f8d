/*
 * Supplies the flashing steps for devices whose session reports an NRF device type and NRF
 * version, for BaseLegacyFlashingService to run. If the device has an NRF part whose version
 * passes the (7, 9) check, it is put in SINGLE id mode before the bootloader jump. On disconnect
 * it is put back in OPEN mode and fully reset. A device without an NRF part that flashed
 * successfully gets an STM reset instead. Retries are heavier than in the CAN variant, and
 * bootloader entry has no pause or speed rediscovery after the reset.
 */
using System.Diagnostics.CodeAnalysis;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Mediator;
using Author.GlobalConf;
using HexLib.Binary;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

internal sealed class GenericLegacyFlashingService(
    MediatorService mediator,
    IglaConnectionManager connectionManager
) : BaseLegacyFlashingService(mediator, connectionManager)
{
    /// <summary>
    /// Built once and shared by every instance and call: SINGLE id mode is sent before the jump and
    /// OPEN mode on disconnect.
    /// </summary>
    private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedSingleArg = new()
    {
        Input = CMD_NRF_ID_MODE.SINGLE,
        DeviceTimings = DeviceTimings.Default,
    };

    private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedOpenArg = new()
    {
        Input = CMD_NRF_ID_MODE.OPEN,
        DeviceTimings = DeviceTimings.Default,
    };

    protected override async ValueTask<StageResult> OnJumpToBootloaderAsync(
        IglaSession session, STMFirmwareInfo firmwareInfo, CancellationToken cancellationToken
    )
    {
        IglaDevice device = session.Device;
        DeviceTypeIdentity deviceType = device.NRFDeviceType;
        FirmwareNumericVersion nrfVersion = device.NRFVersionProperty.Value;

        // The mode change result is not checked, so a failed switch does not stop the jump.
        // Devices without an NRF part, or whose version fails the (7, 9) check, skip it.
        if (!deviceType.IsDeviceWithoutNRF() && nrfVersion.GreatherOrEqualsTo(7, 9))
            await session.ModeChangedAsync(ModeChangedSingleArg, cancellationToken);

        StageResult result = await RequestJumpToBootloaderAsync(session, firmwareInfo, cancellationToken);
        if (result != StageResult.Success) return result;
        // The reset result is the stage result. Nothing waits for the device or rescans the link
        // afterwards.
        return await RequestStmResetAsync(session, cancellationToken);
    }

    protected override async ValueTask<StageResult> OnEraseFlashAsync(
        IglaSession session, EraseFlashData eraseFlashData, CancellationToken cancellationToken
    )
    {
        // Erase is tried up to 20 times, with 1 s between tries.
        CommandArguments<EraseFlashData> arguments = new()
        {
            MaxRetryCount = 20,
            DeviceTimings = new DeviceTimings { WaitBeforeNextTry = TimeSpan.FromSeconds(1) },
            Input = eraseFlashData,
        };

        var result = await session.EraseFlashAsync(arguments, cancellationToken);
        if (result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    protected override async ValueTask<StageResult> OnWriteFirmwareAsync(
        IglaSession session, IntelHexBinaryDataRecord dataRecord, CancellationToken cancellationToken
    )
    {
        // One write command per hex record: its address, its declared length narrowed to int, and
        // its data.
        CommandArguments<WriteFlashData> arguments = new()
        {
            Input = new WriteFlashData(dataRecord.Address, (int)dataRecord.DeclaredDataLength, dataRecord.Data),
        };

        var result = await session.WriteFlashAsync(arguments, cancellationToken);
        if (result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    protected override async ValueTask<StageResult> OnWriteCRCAsync(
        IglaSession session, IntelHexBinaries hexBinaries, CancellationToken cancellationToken
    )
    {
        // Sends the 16-bit CRC of the hex binaries for the range StartAddress to EndAddress.
        CommandArguments<CRCData<ushort>> arguments = new()
        {
            Input = new CRCData<ushort>(hexBinaries.StartAddress, hexBinaries.EndAddress, hexBinaries.CRC),
        };

        var result = await session.WriteCrcAsync(arguments, cancellationToken);
        if (result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    protected override async ValueTask<StageResult> OnRequestSaveDisconnectAsync(
        IglaSession session, bool flashingFailed, CancellationToken cancellationToken
    )
    {
        IglaDevice device = session.Device;
        DeviceTypeIdentity deviceType = device.NRFDeviceType;
        FirmwareNumericVersion nrfVersion = device.NRFVersionProperty.Value;

        // The STM reset branch runs only for a device without an NRF part whose flashing
        // succeeded. Any failed flash, even on a device without an NRF part, takes the else branch
        // and gets a full reset.
        if (deviceType.IsDeviceWithoutNRF() && !flashingFailed)
        {
            CommandArguments<RebootData> arguments = new()
            {
                Input = new RebootData(RebootStatus.RequestApplicationMode),
                DeviceTimings = DeviceTimings.Default,
            };

            await session.StmResetAsync(arguments, cancellationToken);
        }
        else
        {
            // This check does not look at the device type. So a device without an NRF part whose
            // flash failed is still put in OPEN mode if its version compares at or above (7, 9).
            if (nrfVersion >= (7, 9))
                await session.ModeChangedAsync(ModeChangedOpenArg, cancellationToken);

            await session.FullResetAsync(CommandArguments.Default, cancellationToken);
        }

        // No command result in this method is checked. It always disconnects and returns Success.
        await session.Device.LowLevelDevice.DisconnectAsync();
        return StageResult.Success;
    }

    private static async ValueTask<StageResult> RequestJumpToBootloaderAsync(
        [NotNull] IglaSession session, [NotNull] STMFirmwareInfo info, CancellationToken cancellationToken
    )
    {
        // The jump request is retried up to 10 times before it counts as failed.
        CommandArguments<JumpToBootloaderData> arguments = new()
        {
            MaxRetryCount = 10,
            Input = new JumpToBootloaderData(info.Revision, info.Version),
        };

        var result = await session.JumpToBootloader(arguments, cancellationToken);
        if (result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    private static async ValueTask<StageResult> RequestStmResetAsync(
        [NotNull] IglaSession session, CancellationToken cancellationToken
    )
    {
        CommandArguments<RebootData> arguments = new()
        {
            MaxRetryCount = 10,
            Input = new RebootData(RebootStatus.RequestApplicationMode),
        };

        var result = await session.StmResetAsync(arguments, cancellationToken);
        // Uses the same retry count as the jump. Cancellation gives Interrupted, while success is
        // decided by IsSuccess rather than by the IsFailed check the CAN variant uses.
        if (result is { IsFailed: true } && result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }
}
