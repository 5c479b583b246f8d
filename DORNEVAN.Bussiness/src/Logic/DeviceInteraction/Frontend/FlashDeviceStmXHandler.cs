/*
 * Flashes firmware onto the device of the current connection session in three reported stages:
 * installing firmware, writing the boot record, and rebooting. HandleAsync runs the device
 * commands in a fixed order: close, open fw.bin, write the binaries in packets, close, open boot,
 * write the boot record, close, reset. Each helper turns one command result into Success, Failure
 * or Interrupted. Each stage change is published through the mediator, and firmware writing also
 * publishes per-packet messages and a percentage. Once a device is known, each exit path restores
 * the device mode where the version needs it, waits, and disconnects.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Mediator;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using Author.GlobalConf;
using IglaLib;
using IglaLib.StmX;
using Gress;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

/// <summary>
/// Mediator query handler for FlashDeviceStmXRequest; the request supplies the firmware binaries,
/// and the result carries no value beyond success or an exception.
/// </summary>
internal sealed class FlashDeviceStmXHandler
    : IQueryHandler<FlashDeviceStmXRequest, Result>
{
    private readonly MediatorService mediator;
    private readonly IglaConnectionManager connectionManager;
    /// <summary>
    /// Name of the file the firmware image is written to on the device; WriteBootloaderAsync also
    /// writes this name, zero-terminated, into the boot file.
    /// </summary>
    private const string FirmwareFileName = "fw.bin";
    private const string BootFileName = "boot";

    /// <summary>
    /// Mode set before flashing, only when the NRF version is 7.9 or later; ModeChangedOpenArg is
    /// the matching mode set when leaving.
    /// </summary>
    private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedSingleArg = new()
    {
        Input = CMD_NRF_ID_MODE.FSET | CMD_NRF_ID_MODE.SIMPLE,
        DeviceTimings = DeviceTimings.Default,
    };

    private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedOpenArg = new()
    {
        Input = CMD_NRF_ID_MODE.OPEN,
        DeviceTimings = DeviceTimings.Default,
    };

    public FlashDeviceStmXHandler(MediatorService mediator, IglaConnectionManager connectionManager)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
    }

    /// <summary>
    /// Each failing step stops the run at once; the stage passed to the exit helper is the one
    /// whose notification was last set to InProgress.
    /// </summary>
    public async ValueTask<Result> HandleAsync(FlashDeviceStmXRequest request, CancellationToken cancellationToken)
    {
        // Checked before the session is looked up, so CancelledAsync only publishes Cancelled and
        // never touches a device.
        if (cancellationToken.IsCancellationRequested)
        {
            return await CancelledAsync(FlashStmXStage.StageInstallingFirmware, cancellationToken);
        }

        var connectionResult = connectionManager.SessionFromCurrentDevice();
        if (connectionResult.IsFailed)
        {
            return await FailureWithoutDeviceAsync(FlashStmXStage.StageInstallingFirmware, connectionResult.Exception);
        }
        
        var session = connectionResult.Value;
        // Binds device only when the session has one; without it there is nothing to disconnect,
        // so the device-free failure path is used.
        if (session.Device is not { } device)
        {
            return await FailureWithoutDeviceAsync(FlashStmXStage.StageInstallingFirmware, new InvalidOperationException("Unable to get usable device from current session"));
        }

        // Captured once here; the mode change below and SuccessAsync use this value, while
        // FailureAsync and InterruptedAsync read the version again from the session.
        FirmwareNumericVersion nrfVersion = device.NRFVersionProperty.Value;
        // Notifications are published with CancellationToken.None so listeners still see stage
        // changes after the request token is cancelled.
        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(FlashStmXStage.StageInstallingFirmware, StageStatus.InProgress), CancellationToken.None);

        // For example, version 7.9 or 8.0 switches mode here, while 7.8 skips it; the mode change
        // result is not checked.
        if (nrfVersion.GreatherOrEqualsTo(7, 9))
        {
            await session.ModeChangedAsync(ModeChangedSingleArg, CancellationToken.None);
        }

        // Only an interruption ends the run here; a failed close is not treated as an error, and
        // the run goes on to open the firmware file.
        var stage = await CloseFileAsync(session, cancellationToken);
        if (stage == StageResult.Interrupted)
        {
            return await InterruptedAsync(FlashStmXStage.StageInstallingFirmware, cancellationToken);
        }

        stage = await OpenFileAsync(session, FirmwareFileName, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageInstallingFirmware, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageInstallingFirmware, new InvalidOperationException("Failed to open firmware file on device"));
        }

        stage = await WriteFirmwareAsync(session, request.Binaries, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageInstallingFirmware, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageInstallingFirmware, new InvalidOperationException("Failed to write firmware on device"));
        }

        stage = await CloseFileAsync(session, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageInstallingFirmware, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageInstallingFirmware, new InvalidOperationException("Failed to close firmware file on device"));
        }

        // Each stage is marked Done before the next one is marked InProgress, so listeners see at
        // most one stage in progress.
        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(FlashStmXStage.StageInstallingFirmware, StageStatus.Done), CancellationToken.None);
        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(FlashStmXStage.StageWritingBootRecord, StageStatus.InProgress), CancellationToken.None);

        stage = await OpenFileAsync(session, BootFileName, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageWritingBootRecord, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageWritingBootRecord, new InvalidOperationException("Failed to open bootloader file on device"));
        }
        
        stage = await WriteBootloaderAsync(session, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageWritingBootRecord, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageWritingBootRecord, new InvalidOperationException("Failed to write bootloader file on device"));
        }
        
        stage = await CloseFileAsync(session, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageWritingBootRecord, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageWritingBootRecord, new InvalidOperationException("Failed to close bootloader file on device"));
        }
        
        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(FlashStmXStage.StageWritingBootRecord, StageStatus.Done), CancellationToken.None);
        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(FlashStmXStage.StageReboot, StageStatus.InProgress), CancellationToken.None);

        // Asks the device to restart in application mode after both files are written and closed.
        stage = await ResetAsync(session, cancellationToken);
        if (stage != StageResult.Success)
        {
            if (stage == StageResult.Interrupted)
            {
                return await InterruptedAsync(FlashStmXStage.StageReboot, cancellationToken);
            }

            return await FailureAsync(FlashStmXStage.StageReboot, new InvalidOperationException("Failed to reset device"));
        }

        // SuccessAsync marks the reboot stage Done and then leaves the session through
        // RequestSaveDisconnectAsync.
        return await SuccessAsync(FlashStmXStage.StageReboot);

        async ValueTask<Result> SuccessAsync(FlashStmXStage stage)
        {
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(stage, StageStatus.Done), CancellationToken.None);
            await RequestSaveDisconnectAsync(session, nrfVersion, CancellationToken.None);
            return Result.Ok();
        }

        // Used once the session has a device; publishes Error, restores the mode by the version
        // read now, disconnects, and returns the exception as a failed Result.
        async ValueTask<Result> FailureAsync(FlashStmXStage stage, Exception exception)
        {
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(stage, StageStatus.Error), CancellationToken.None);
            var rebootVersion = session.Device.NRFVersionProperty.Value;
            await RequestSaveDisconnectAsync(session, rebootVersion, CancellationToken.None);
            return Result.Error(exception);
        }

        async ValueTask<Result> FailureWithoutDeviceAsync(FlashStmXStage stage, Exception exception)
        {
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(stage, StageStatus.Error), CancellationToken.None);
            return Result.Error(exception);
        }

        // Publishes Cancelled, then still leaves the session with CancellationToken.None, so the
        // disconnect runs even though the request was cancelled.
        async ValueTask<Result> InterruptedAsync(FlashStmXStage stage, CancellationToken token)
        {
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(stage, StageStatus.Cancelled), CancellationToken.None);
            var rebootVersion = session.Device.NRFVersionProperty.Value;
            await RequestSaveDisconnectAsync(session, rebootVersion, CancellationToken.None);
            return new OperationCanceledException(cancellationToken);
        }

        async ValueTask<Result> CancelledAsync(FlashStmXStage stage, CancellationToken token)
        {
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashStmXStage>(stage, StageStatus.Cancelled), CancellationToken.None);
            return new OperationCanceledException(cancellationToken);
        }
    }

    /// <summary>
    /// Sends the original binaries as prepared packets, one command per packet, in order, and stops
    /// at the first packet that does not succeed.
    /// </summary>
    private async ValueTask<StageResult> WriteFirmwareAsync(
        IglaSession session,
        XBinBinaries binaries,
        CancellationToken cancellationToken)
    {
        // Packet size depends on the NRF version: 8.2 or later uses 256 bytes, anything older
        // 1024; a 4096-byte image thus needs 16 or 4 packets.
        int dataPacketSize = session.Device.NRFVersionProperty.Value >= (8, 2) ? 256 : 1024;

        // Progress<T> runs the handler on the synchronization context captured here, or on the
        // thread pool if there is none, so percentage notifications are not awaited by this loop.
        IProgress<Percentage> process = new Progress<Percentage>(async p => await mediator.PublishNotificationAsync(new FlashDeviceProgressStatusNotification(p)));
        
        // Materialised into an array so the total count is known for the part messages and the
        // fraction.
        var packets = session.PrepareFileWritePackets(
            binaries.Original, 
            dataPacketSize)
            .ToArray();

        int packetsCount = packets.Length;
        for (int i = 0; i < packetsCount; i++)
        {
            StageResult stageResult = await PreparedFileWriteAsync(
                session, 
                packets[i], 
                cancellationToken);
            
            if (stageResult is not StageResult.Success)
            {
                return stageResult;
            }
            
            await mediator.PublishNotificationAsync(new FlashDeviceMessageStatusNotification($"Data sent: part {i + 1} of {packetsCount}"));
            // With 4 packets this reports 0.25, 0.5, 0.75 and 1.0 after packets 1 to 4.
            process.Report(Percentage.FromFraction((i + 1.0) / packetsCount));
        }
        
        // Also covers an empty packet list, where the loop never runs and only this 1.0 is
        // reported.
        process.Report(Percentage.FromFraction(1.0));

        return StageResult.Success;
    }

    /// <summary>
    /// Writes the zero-terminated firmware file name as the boot record content, through the plain
    /// file-write command rather than prepared packets.
    /// </summary>
    private static ValueTask<StageResult> WriteBootloaderAsync(IglaSession session, CancellationToken cancellationToken)
    {
        // Result.Try turns any exception from building the byte array into a failed Result, which
        // maps to Failure.
        var result = Result.Try(() => "fw.bin\0"u8.ToArray());
        if (result.IsFailed)
        {
            return ValueTask.FromResult(StageResult.Failure);
        }

        byte[] packets = result.Value;
        return WriteFileAsync(session, packets, cancellationToken);
    }
    
    /// <summary>
    /// Opens the named file on the device in write-binary mode; a token already cancelled returns
    /// Interrupted without sending the command.
    /// </summary>
    private static async ValueTask<StageResult> OpenFileAsync(IglaSession session, string fileName, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return StageResult.Interrupted;
        }

        var openArgs = new CommandArguments<FileOpenData>
        {
            Input = new FileOpenData(fileName, FOpenMode.WriteBinary),
            DeviceTimings = DeviceTimings.Default,
        };

        var openResult = await session.FileOpenAsync(openArgs, cancellationToken);
        // Cancellation is tested before the general failure check, so a cancelled open is reported
        // as Interrupted rather than Failure.
        if (openResult.ErrorIs<OperationCanceledException>())
        {
            return StageResult.Interrupted;
        }

        if (openResult.IsFailed)
        {
            return StageResult.Failure;
        }

        return StageResult.Success;
    }
    
    /// <summary>
    /// Sends one prepared packet; only OperationCanceledException and InvalidOperationException
    /// errors are mapped explicitly.
    /// </summary>
    private static async ValueTask<StageResult> PreparedFileWriteAsync(
        IglaSession session,
        FilePacket packet,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return StageResult.Interrupted;
        }

        var writeResult = await session.PreparedFileWritePacketsAsync(
            packet,
            DeviceTimings.Default, 
            cancellationToken);
        if (writeResult.ErrorIs<OperationCanceledException>())
        {
            return StageResult.Interrupted;
        }
        
        if (writeResult.ErrorIs<InvalidOperationException>())
        {
            return StageResult.Failure;
        }

        // The device reports how many bytes it took; for a 1024-byte packet, 1024 means Success
        // and any other count means Failure.
        return packet.Size == writeResult.Value
            ? StageResult.Success 
            : StageResult.Failure;
    }
    
    /// <summary>
    /// Writes the whole buffer in one command and, like the packet path, requires the reported byte
    /// count to equal the buffer length.
    /// </summary>
    private static async ValueTask<StageResult> WriteFileAsync(
        IglaSession session,
        ReadOnlyMemory<byte> packet,
        CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return StageResult.Interrupted;
        }

        var writeArgs = new CommandArguments<FileWriteData>
        {
            Input = new FileWriteData(packet),
            DeviceTimings = DeviceTimings.Default,
        };
        
        var writeResult = await session.FileWriteAsync(writeArgs, cancellationToken);
        if (writeResult.ErrorIs<OperationCanceledException>())
        {
            return StageResult.Interrupted;
        }
        
        if (writeResult.ErrorIs<InvalidOperationException>())
        {
            return StageResult.Failure;
        }

        return packet.Length == writeResult.Value
                ? StageResult.Success 
                : StageResult.Failure;
    }

    /// <summary>
    /// Unlike open and write, no token check precedes the command; cancellation is seen only
    /// through the command result.
    /// </summary>
    private static async ValueTask<StageResult> CloseFileAsync(IglaSession session, CancellationToken cancellationToken)
    {
        var closeArgs = new CommandArguments
        {
            DeviceTimings = DeviceTimings.Default,
        };

        var closeResult = await session.FileCloseAsync(closeArgs, cancellationToken);
        if (closeResult.ErrorIs<OperationCanceledException>())
        {
            return StageResult.Interrupted;
        }
        
        if (closeResult.IsFailed)
        {
            return StageResult.Failure;
        }

        return StageResult.Success;
    }

    private static async ValueTask<StageResult> ResetAsync(
        IglaSession session,
        CancellationToken cancellationToken)
    {
        var resetArgs = new CommandArguments<RebootData>
        {
            Input = new RebootData(RebootStatus.RequestApplicationMode),
            DeviceTimings = DeviceTimings.Default,
        };

        var resetResult = await session.StmResetAsync(resetArgs, cancellationToken);
        // The cancellation case is tested first so it is reported as Interrupted; any other
        // failure becomes Failure.
        if (resetResult.IsFailed && resetResult.ErrorIs<OperationCanceledException>())
        {
            return StageResult.Interrupted;
        }

        if (resetResult.IsFailed)
        {
            return StageResult.Failure;
        }

        return StageResult.Success;
    }

    /// <summary>
    /// Leaves the session: restores OPEN mode for NRF 7.9 or later, waits one second, then
    /// disconnects the low-level device.
    /// </summary>
    private static async ValueTask<Result> RequestSaveDisconnectAsync(
        [NotNull] IglaSession session,
        [NotNull] FirmwareNumericVersion nrfVersion,
        CancellationToken cancellationToken)
    {
        if (nrfVersion.GreatherOrEqualsTo(7, 9))
        {
            await session.ModeChangedAsync(ModeChangedOpenArg, cancellationToken);
        }

        // ToResult turns the delay into a Result, so a cancelled wait comes back as a failure
        // instead of throwing.
        var delayResult = await Task.Delay(
                TimeSpan.FromMilliseconds(1000), 
                cancellationToken)
            .ToResult(true);
        
        // On a failed wait the exception is returned and the disconnect is skipped.
        if (delayResult.IsFailed)
        {
            return delayResult.Exception;
        }
        
        return await session.Device.LowLevelDevice.DisconnectAsync();
    }
}
