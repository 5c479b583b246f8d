/*
 * Supplies the CAN-specific steps that BaseLegacyFlashingService runs when flashing: bootloader
 * entry, erase, record writes, CRC write and the final reset and disconnect. Most steps send one
 * session command and map its result to StageResult: a cancellation error gives Interrupted, any
 * other failure gives Failure. Entering the bootloader is a fixed sequence of jump request, STM
 * reset, a 3.5 s pause and CAN speed rediscovery, and the first step that does not return Success
 * ends it. The static helpers keep no state, and the session is the only thing passed between
 * steps.
 */
using System.Diagnostics.CodeAnalysis;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;
using DORNEVAN.Transport.Extensions;
using HexLib.Binary;
using IglaLib;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

/// <summary>
/// Adds no fields of its own: the mediator and connection manager go straight to the base class.
/// </summary>
internal sealed class CanLegacyFlashingService(
    MediatorService mediator,
    IglaConnectionManager connectionManager
) : BaseLegacyFlashingService(mediator, connectionManager)
{
    protected override async ValueTask<StageResult> OnJumpToBootloaderAsync(
        IglaSession session, STMFirmwareInfo firmwareInfo, CancellationToken cancellationToken
    )
    {
        // The reset is only sent once the device has accepted the jump request.
        StageResult result = await RequestJumpToBootloaderAsync(session, firmwareInfo, cancellationToken);
        if (result != StageResult.Success) return result;

        result = await RequestStmResetAsync(session, cancellationToken);
        if (result != StageResult.Success) return result;

        // The pause comes between the reset and speed discovery. A wait that does not finish
        // successfully, as when the token is cancelled, is reported as Interrupted rather than
        // thrown.
        if (await Task.Delay(TimeSpan.FromMilliseconds(3500), cancellationToken).ToResult(true) is { IsSuccess: false })
            return StageResult.Interrupted;

        // Переподключение в новом режиме
        return await ForceRescanSpeedAsync(session, cancellationToken);
    }

    protected override async ValueTask<StageResult> OnEraseFlashAsync(
        IglaSession session, EraseFlashData eraseFlashData, CancellationToken cancellationToken
    )
    {
        // Erase is tried up to 3 times with a 7500 ms send timeout. The other timing fields keep
        // whatever the DeviceTimings initializer leaves them as.
        CommandArguments<EraseFlashData> arguments = new()
        {
            MaxRetryCount = 3,
            DeviceTimings = new DeviceTimings { SendTimeout = TimeSpan.FromMilliseconds(7500) },
            Input = eraseFlashData,
        };

        var result = await session.EraseFlashAsync(arguments, cancellationToken);
        // Cancellation is checked before IsSuccess, so a cancelled erase reports Interrupted, not
        // Failure.
        if (result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    protected override async ValueTask<StageResult> OnWriteFirmwareAsync(
        IglaSession session, IntelHexBinaryDataRecord dataRecord, CancellationToken cancellationToken
    )
    {
        // One write command per hex record, using the record's address, its declared length
        // narrowed to int, and its data bytes.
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
        // The CRC sent is the 16-bit value held by the hex binaries, together with the address
        // range from StartAddress to EndAddress.
        CommandArguments<CRCData<ushort>> arguments = new()
        {
            Input = new CRCData<ushort>(hexBinaries.StartAddress, hexBinaries.EndAddress, hexBinaries.CRC),
        };

        var result = await session.WriteCrcAsync(arguments, cancellationToken);
        if (result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsSuccess ? StageResult.Success : StageResult.Failure;
    }

    /// <summary>
    /// The reset is sent only after a successful flash, and its result is ignored. The device is
    /// then disconnected either way, so this step always returns Success.
    /// </summary>
    protected override async ValueTask<StageResult> OnRequestSaveDisconnectAsync(
        IglaSession iglaSession, bool flashingFailed, CancellationToken cancellationToken
    )
    {
        if (!flashingFailed)
            await RequestStmResetAsync(iglaSession, cancellationToken);

        await iglaSession.Device.LowLevelDevice.DisconnectAsync();
        return StageResult.Success;
    }

    private static async ValueTask<StageResult> RequestJumpToBootloaderAsync(
        [NotNull] IglaSession session, [NotNull] STMFirmwareInfo info, CancellationToken cancellationToken
    )
    {
        // No MaxRetryCount is set, so the jump request uses the default retry count, unlike the
        // generic service, which allows 10.
        CommandArguments<JumpToBootloaderData> arguments = new()
        {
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
            Input = new RebootData(RebootStatus.RequestApplicationMode),
        };

        var result = await session.StmResetAsync(arguments, cancellationToken);
        // Interrupted needs both a failed result and a cancellation error. Any other failure falls
        // through to the IsFailed check below.
        if (result is { IsFailed: true } && result.ErrorIs<OperationCanceledException>())
            return StageResult.Interrupted;

        return result.IsFailed ? StageResult.Failure : StageResult.Success;
    }

    private static async ValueTask<StageResult> ForceRescanSpeedAsync(
        [NotNull] IglaSession session, CancellationToken cancellationToken
    )
    {
        // Returns before touching the device if cancellation has already been requested.
        if (cancellationToken.IsCancellationRequested)
            return StageResult.Interrupted;

        // A low-level device without the CAN speed extension cannot be rescanned, so bootloader
        // entry fails.
        if (session.Device.LowLevelDevice is not ICanDeviceSpeedExtension speedExtension)
            return StageResult.Failure;

        // Переподключение в новом режиме
        var result = await speedExtension.DiscoverCanSpeedAsync(cancellationToken);
        if (result is { IsFailed: true })
        {
            // NotSupportedException counts as Success, so a device that cannot discover its speed
            // still completes bootloader entry. A cancellation maps to Interrupted, and any other
            // error maps to Failure.
            return result.ErrorIs<NotSupportedException>() ? StageResult.Success
                : result.ErrorIs<OperationCanceledException>() ? StageResult.Interrupted
                : StageResult.Failure;
        }

        return StageResult.Success;
    }
}
