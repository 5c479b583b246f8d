using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.I18N.AppBase;

using Gress;
using DORNEVAN.Common;
using IglaLib;
using HexLib.Binary;
using DORNEVAN.Mediator;
using Author.GlobalConf;

using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services
{
    using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

    /// <summary>
    /// Complex flashing firmware device service
    /// </summary>
    internal abstract class BaseLegacyFlashingService
        : ILegacyFlashingService<FlashDeviceClassicRequest>
    {
        /// <summary>
        /// Switches the device to single mode before writing; no retry count is set here, unlike
        /// DefaultCommandArgument.
        /// </summary>
        private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedSingleArg = new CommandArguments<CMD_NRF_ID_MODE>()
        {
            Input = CMD_NRF_ID_MODE.CMD_NRF_ID_MODE_SINGLE,
            DeviceTimings = DeviceTimings.Default
        };
        /// <summary>
        /// Shared argument for the STM state query, allowing up to 3 retries.
        /// </summary>
        private static readonly CommandArguments DefaultCommandArgument = new CommandArguments()
        {
            MaxRetryCount = 3,
            DeviceTimings = DeviceTimings.Default
        };

        private readonly MediatorService mediator;
        private readonly IglaConnectionManager connectionManager;

        /// <summary>
        /// Initialization singleton service
        /// </summary>
        /// <param name="mediator">Messaging service</param>
        /// <param name="connectionManager">Bus connection manager</param>
        /// <exception cref="ArgumentNullException">There are several exceptions: <para /> - <paramref name="mediator"/> can't be null; <para /> - <paramref name="connectionManager"/> can't be null</exception>
        public BaseLegacyFlashingService([NotNull] MediatorService mediator,
                                         [NotNull] IglaConnectionManager connectionManager)
        {
            // The service depends on both collaborators for every stage, so null is rejected at
            // construction.
            this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc/>
        public async ValueTask<Result> RunAsync([NotNull] FlashDeviceClassicRequest request,
            CancellationToken cancellationToken)
        {
            // These early exits publish Cancelled for the first stage without calling
            // FinishWithStatusAsync, because there is no usable session to send a save or
            // disconnect request to.
            if (cancellationToken.IsCancellationRequested)
                return await OnCancelledAsync(FlashClassicStage.StageJumpToBootloader, cancellationToken);
            var sessionResult = connectionManager.SessionFromCurrentDevice();
            if(!sessionResult)
                return await OnCancelledAsync(FlashClassicStage.StageJumpToBootloader, sessionResult.Exception);
            var session = sessionResult.Value;
            if(session.Device == null)
                return await OnCancelledAsync(FlashClassicStage.StageJumpToBootloader, 
                    new InvalidOperationException("Unable to get usable device from current session"));
            //1st stage: jump to boot
            var deviceType = session.Device.NRFDeviceType;
            var NRFVersion = session.Device.NRFVersionProperty.Value;
            var bootloaderMode = session.Device.BootloaderModeProperty.Value;
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageJumpToBootloader, StageStatus.InProgress));
            var getStmStateResult = await session.GetSTMStateAsync(DefaultCommandArgument, cancellationToken);
            if (getStmStateResult)
            {
                // The state read from the device overrides the cached BootloaderModeProperty
                // value, so the jump is skipped only when the device itself reports it is already
                // in the bootloader.
                bootloaderMode = getStmStateResult.Value == SystemInfoStatus.Bootloader;
            }
            else
            {
                // From here on a session exists, so failures go through FinishWithStatusAsync,
                // which also asks the device to save or disconnect with flashingFailed set.
                await FinishWithStatusAsync(session, FlashClassicStage.StageJumpToBootloader, StageStatus.Error);
                return Result.Error(new InvalidOperationException("Failed to get STM status from device"));
            }
            // Starts as Failure but is only read after the jump actually runs; it is then reused
            // to hold the result of each later stage.
            var stageResultJump = StageResult.Failure;
            if(!bootloaderMode)
            {
                stageResultJump = await JumpToBootloaderAsync(session, request.Info, cancellationToken);
                if (stageResultJump != StageResult.Success)
                {
                    // Maps the stage result to the status that is published and used to set
                    // flashingFailed.
                    var status = stageResultJump.ToStageStatus();
                    await FinishWithStatusAsync(session, FlashClassicStage.StageJumpToBootloader, status);
                    return Result.Error(new InvalidOperationException("Failed to jump to bootloade mode on device"));
                }
            }
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageJumpToBootloader, StageStatus.Done));
            //2nd stage: erase flash data
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageEraseFlash, StageStatus.InProgress));
            var hexBinaries = request.HexBinaries;
            // The erase range comes from the start and end addresses of the binaries and is taken
            // before any compaction of the records.
            EraseFlashData eraseFlashData = new EraseFlashData(hexBinaries.StartAddress, hexBinaries.EndAddress);
            stageResultJump = await EraseFlashAsync(session, eraseFlashData, cancellationToken);
            if (stageResultJump != StageResult.Success)
            {
                var status = stageResultJump.ToStageStatus();
                await FinishWithStatusAsync(session, FlashClassicStage.StageEraseFlash, status);
                return Result.Error(new InvalidOperationException("Failed to erase flash memory device"));
            }
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageEraseFlash, StageStatus.Done));

            //3rd Stage: write
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteData, StageStatus.InProgress));
            //Use special mode for all devices that use STM sections
            if(!deviceType.IsDeviceWithoutNRF() && NRFVersion.GreatherOrEqualsTo(7, 9))
            {
                // Runs with CancellationToken.None and regardless of the caller's token, so a
                // cancellation cannot interrupt the mode change halfway through.
                await session.ModeChangedAsync(ModeChangedSingleArg, CancellationToken.None);
            }
            // Compaction is skipped after cancellation; WriteFirmwareAsync then returns
            // Interrupted before touching any record.
            if(!cancellationToken.IsCancellationRequested)
            {
                //Optimize records first!
                if (!deviceType.IsDeviceType(DEVICE.DEVICE_J799) &&
                    !deviceType.IsIglaMFamilyDescriptor())
                {
                    // Compaction runs before the write so that both the blocks written and the
                    // binaries passed to the CRC stage are the compacted records.
                    hexBinaries.CompactRecordsWithMaximumBlockSize();
                }
            }
            stageResultJump = await WriteFirmwareAsync(session, hexBinaries, cancellationToken);
            if (stageResultJump != StageResult.Success)
            {
                var status = stageResultJump.ToStageStatus();
                await FinishWithStatusAsync(session, FlashClassicStage.StageWriteData, status);
                return Result.Error(new InvalidOperationException("Failed to write firmware to device"));
            }
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteData, StageStatus.Done));

            //4th stage: write CRC
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteCrc, StageStatus.InProgress));
            stageResultJump = await WriteCRCAsync(session, hexBinaries, cancellationToken);
            if(stageResultJump != StageResult.Success)
            {
                var status = stageResultJump.ToStageStatus();
                await FinishWithStatusAsync(session, FlashClassicStage.StageWriteCrc, status);
                return Result.Error(new InvalidOperationException("Failed to write CRC contents to device"));
            }
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteCrc, StageStatus.Done));
            //5th stage: reboot device            
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageReboot, StageStatus.InProgress));
            // The reboot stage goes through FinishWithStatusAsync with Done, so the save or
            // disconnect request gets flashingFailed = false only on this path.
            await FinishWithStatusAsync(session, FlashClassicStage.StageReboot, StageStatus.Done);
            
            return Result.Ok();
        }

        #region Protected staff

        /// <summary>
        /// Applies stage: jump to bootloader mode on device
        /// </summary>
        /// <param name="iglaSession">Current bus session</param>
        /// <param name="firmwareInfo">Structure that contains information about current firmware typed block</param>
        protected abstract ValueTask<StageResult> OnJumpToBootloaderAsync([NotNull] IglaSession iglaSession,
            STMFirmwareInfo firmwareInfo,
            CancellationToken cancellationToken);
        /// <summary>
        /// Applies stage: erase flash memory on device
        /// </summary>
        /// <param name="iglaSession">Current bus session</param>
        /// <param name="eraseFlashData">Structure that contains flash memory associated with current device</param>
        protected abstract ValueTask<StageResult> OnEraseFlashAsync([NotNull] IglaSession iglaSession,
            EraseFlashData eraseFlashData,
            CancellationToken cancellationToken);
        /// <summary>
        /// Applies stage: write firmware
        /// </summary>
        /// <param name="iglaSession">Current bus session</param>
        protected abstract ValueTask<StageResult> OnWriteFirmwareAsync([NotNull] IglaSession iglaSession,
            IntelHexBinaryDataRecord dataRecord,
            CancellationToken cancellationToken);
        /// <summary>
        /// Applies stage: write CRC for firmware; Typically is the last stage on device
        /// </summary>
        /// <param name="iglaSession">Current bus session</param>
        protected abstract ValueTask<StageResult> OnWriteCRCAsync([NotNull] IglaSession iglaSession,
            IntelHexBinaries hexBinaries,
            CancellationToken cancellationToken);
        /// <summary>
        /// Send disconnect request or save event for device
        /// </summary>
        /// <param name="iglaSession">Current bus session</param>
        /// <param name="flashingFailed">Flag that show user if write operation for device was failed; true - failed, false - not</param>
        protected abstract ValueTask<StageResult> OnRequestSaveDisconnectAsync([NotNull] IglaSession iglaSession,
            bool flashingFailed,
            CancellationToken cancellationToken);

        #endregion

        #region  Private staff

        //NOTE: Common protocol staff
        private async ValueTask<StageResult> JumpToBootloaderAsync(IglaSession iglaSession,
            STMFirmwareInfo firmwareInfo,
            CancellationToken cancellationToken)
        {
            // Each stage wrapper checks the token first, so a stage that is cancelled before it
            // starts never calls its abstract implementation.
            if (cancellationToken.IsCancellationRequested)
                return StageResult.Interrupted;
            try
            {
                return await OnJumpToBootloaderAsync(iglaSession, firmwareInfo, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                return StageResult.Interrupted;
            }
            catch (Exception)
            {
                return StageResult.Failure;
            }
        }
        private async ValueTask<StageResult> EraseFlashAsync(IglaSession iglaSession,
            EraseFlashData eraseFlashData,
            CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return StageResult.Interrupted;
            try
            {
                return await OnEraseFlashAsync(iglaSession, eraseFlashData, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                return StageResult.Interrupted;
            }
            catch (Exception)
            {
                return StageResult.Failure;
            }
        }       
        private async ValueTask<StageResult> WriteFirmwareAsync(IglaSession iglaSession,
            IntelHexBinaries hexBinaries,
            CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return StageResult.Interrupted;
            // Progress<T> runs its handler on the captured synchronization context or the thread
            // pool. The async lambda is not awaited, so progress notifications can arrive after
            // the awaited block messages.
            IProgress<Percentage> progress =
                new Progress<Percentage>(async p =>
                await mediator.PublishNotificationAsync(new FlashDeviceProgressStatusNotification(p)));
            // With zero records the loop does not run and only the final 100% report is made.
            int chunksCount = hexBinaries.Records.Count;
            for (int i = 0; i < chunksCount; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                    return StageResult.Interrupted;
                var record = hexBinaries.Records[i];
                try
                {
                    var result = await OnWriteFirmwareAsync(iglaSession, record, cancellationToken);
                    // Any non-Success result from a block, including Interrupted, is reported here
                    // as Failure.
                    if(result != StageResult.Success)
                    {
                        await mediator.PublishNotificationAsync(
                            new FlashDeviceMessageStatusNotification($"Unable to write memory block [{i}] at [{record.Address}]"));
                        return StageResult.Failure;
                    }
                }
                catch(OperationCanceledException)
                {
                    await mediator.PublishNotificationAsync(
                        new FlashDeviceMessageStatusNotification(String.Format(DeviceWorkbench.FlashClassicLogBlockFlashError2, i + 1, chunksCount)));
                    return StageResult.Interrupted;
                }
                catch (Exception e)
                {
                    await mediator.PublishNotificationAsync(
                        new FlashDeviceMessageStatusNotification($"Unable to write memory block [{i}] at [{record.Address}]; Exception: {e.Message}"));
                    return StageResult.Failure;
                }
                await mediator.PublishNotificationAsync(
                    new FlashDeviceMessageStatusNotification(String.Format(DeviceWorkbench.FlashClassicLogBlockFlashed2, i + 1, chunksCount)));
                // Reports the fraction before counting the block just written. With 4 records this
                // gives 0%, 25%, 50% and 75%, and the 100% after the loop completes the sequence.
                progress.Report(Percentage.FromFraction((double)i / chunksCount));
            }
            progress.Report(Percentage.FromValue(100.0));
            return StageResult.Success;
        }
        /// <summary>
        /// Unlike the other stage wrappers this one is protected, so derived services can call it
        /// directly.
        /// </summary>
        protected async ValueTask<StageResult> WriteCRCAsync(IglaSession session, 
            IntelHexBinaries hexBinaries, 
            CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                return StageResult.Interrupted;
            try
            {
                return await OnWriteCRCAsync(session, hexBinaries, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                return StageResult.Interrupted;
            }
            catch (Exception)
            {
                return StageResult.Failure;
            }
        }
        private async ValueTask FinishWithStatusAsync([NotNull] IglaSession session,
            FlashClassicStage stage,
            StageStatus status)
        {
            // Both Error and Cancelled count as a failed flashing for the save or disconnect
            // request.
            var isFailed = status.IsErrorOrCancelled();
            // Uses CancellationToken.None so the save or disconnect request still reaches the
            // device after the caller cancelled; the stage status is published only after it
            // completes.
            await OnRequestSaveDisconnectAsync(session, isFailed, CancellationToken.None);
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(stage, status));
        }
        /// <summary>
        /// Used when the session could not be obtained; the underlying exception becomes the
        /// result.
        /// </summary>
        private async ValueTask<Result> OnCancelledAsync(FlashClassicStage stage, Exception exception)
        {
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(stage, StageStatus.Cancelled));
            return Result.Error(exception);
        }
        /// <summary>
        /// Used when cancellation is seen before any device work; the result carries an
        /// OperationCanceledException tied to the token.
        /// </summary>
        private async ValueTask<Result> OnCancelledAsync(FlashClassicStage stage, CancellationToken token)
        {
            await mediator.PublishNotificationAsync(
                new FlashDeviceStageStatusNotification<FlashClassicStage>(stage, StageStatus.Cancelled));
            return Result.Error(new OperationCanceledException(token));
        }
        #endregion
    }
}
