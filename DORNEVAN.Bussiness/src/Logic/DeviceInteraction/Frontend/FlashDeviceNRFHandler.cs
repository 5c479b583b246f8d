/*
 * Handles a request to flash NRF firmware over BLE DFU, reporting each stage as a mediator
 * notification. It takes the current session from the connection manager and checks that the
 * device can reach its bootloader and that the device manager can find devices by address. It then
 * puts the device into bootloader mode, either through the low-level bootloader switch for
 * NRF-only devices or through a ModeChanged command. Unless the device already advertised DFU, it
 * disconnects, finds the bootloader device by address and makes it the current device. Finally it
 * unpacks the init and firmware packets from the archive and uploads them with progress
 * notifications.
 */
using System.IO.Compression;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Bussiness.Logic.Firmware.Internals;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Extensions;
using DORNEVAN.Transport.RF.Extensions;

using Author.GlobalConf;

using Gress;

using IglaLib;

using Microsoft.Extensions.Logging;

using JALTENIX.Peripheral.BLE;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    internal sealed class FlashDeviceNRFHandler(MediatorService mediator, IglaConnectionManager connectionManager, ILoggerFactory loggerFactory) : IQueryHandler<FlashDeviceNRFRequest, Result>
    {
        private readonly MediatorService mediator = mediator;
        private readonly IglaConnectionManager connectionManager= connectionManager;
        private readonly ILoggerFactory loggerFactory= loggerFactory;
        /// <summary>
        /// Static, so every request shares these arguments: a ModeChanged command asking for BLE
        /// mode with default device timings, sent only to devices that are not NRF-only.
        /// </summary>
        private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedBleArg = new CommandArguments<CMD_NRF_ID_MODE>()
        {
            Input = CMD_NRF_ID_MODE.CMD_NRF_MODE_BLE,
            DeviceTimings = DeviceTimings.Default
        };
        /// <summary>
        /// Each stage is announced as InProgress and closed as Done, Error or Cancelled before the
        /// next stage starts. Some early failure returns send no stage notification.
        /// </summary>
        public async ValueTask<Result> HandleAsync(FlashDeviceNRFRequest request, CancellationToken cancellationToken)
        {
            // An already cancelled token returns before any notification is published or any
            // device state changes.
            if (cancellationToken.IsCancellationRequested)
                return Result.Cancelled(cancellationToken);

            Result<IglaSession> iglaSessionResult = connectionManager.SessionFromCurrentDevice();
            if (!iglaSessionResult)
                return Result.Error(iglaSessionResult.Exception);

            IglaSession session = iglaSessionResult.Value;
            IglaDevice? device = session.Device;
            if (device is null)
                return Result.Error(new InvalidOperationException("Unable to get proper device to start NRF flashing request"));

            // This flag decides how bootloader mode is entered below: through the low-level switch
            // extension, or through the ModeChanged command.
            bool isNRFOnlyDevice = DeviceTypeRoutine.isNRFOnlyDevice(device.NRFDeviceType.DeviceType);
            Version? lastKnownVersion = session.Device.NRFVersionProperty.Value;

            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.InProgress));

            var lowDevice= device.LowLevelDevice;
            var deviceManager= lowDevice.Manager;
            // Taken from the advertising data, not from the bootloader property. When true, the
            // disconnect, address search and device swap below are skipped, and the upload goes to
            // this same low-level device.
            bool isInBootloader = lowDevice.AdvertisingData.IsDFU;
            // Both capabilities are found by type tests on the low-level device and its manager.
            // The casts further down depend on these checks having passed.
            bool supportsBootloaderSwitch = lowDevice is IBleBootloaderSwitchExtension;
            bool supportsAddressSearch = deviceManager is IBleDeviceByAddress;

            if (isNRFOnlyDevice && !supportsBootloaderSwitch)
            {
                await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.Error));
                return Result.Error(new InvalidOperationException("Bootloader is not supported by this NRF device"));
            }

            // The address lookup is required for every device, even one already in DFU that will
            // not need the search.
            if (!supportsAddressSearch)
            {
                await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.Error));
                return Result.Error(new InvalidOperationException("IBleDeviceByAddress is not supported by current device provider"));
            }

            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageDFUInitialization, StageStatus.Done));
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, StageStatus.InProgress));

            if (isNRFOnlyDevice)
            {
                if(!isInBootloader)
                {
                    // The cast cannot yield null here, since NRF-only devices without the switch
                    // extension have already returned.
                    Result res = await (((lowDevice as IBleBootloaderSwitchExtension)!).SwitchToBootloaderAsync(cancellationToken).ConfigureAwait(false));
                    if(!res)
                    {
                        // A cancelled switch is reported to listeners as Cancelled rather than
                        // Error. The returned error is the same in both cases and does not carry
                        // the original exception.
                        StageStatus status = res.ErrorIs<OperationCanceledException>() ? StageStatus.Cancelled : StageStatus.Error;
                        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, status));
                        return Result.Error(new InvalidOperationException("Unable to switch to bootloader mode as NRF device"));
                    }
                }
            }
            else
            {
                // Devices that are not NRF-only are checked through their bootloader property
                // instead of the advertising flag.
                if (!device.BootloaderModeProperty.Value)
                {
                    Result res = await session.ModeChangedAsync(ModeChangedBleArg, cancellationToken);
                    if(!res)
                    {
                        StageStatus status = res.ErrorIs<OperationCanceledException>() ? StageStatus.Cancelled : StageStatus.Error;
                        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, status));
                        return Result.Error(new InvalidOperationException("Unable to switch to bootloader mode via ModeChanged request"));
                    }
                }
            }

            ILowLevelDevice bootloaderLowLevelDevice;
            // This branch tests only the advertising flag. A device switched through ModeChanged
            // still disconnects and is searched for as a separate bootloader device.
            if (!isInBootloader)
            {
                // The session is disconnected and the current device deactivated before the
                // search, so the old application device is no longer current while the bootloader
                // device is looked up.
                await session.DisconnectAsync().ConfigureAwait(false);

                Result resultSwap = await connectionManager.SwapDeviceToSubbedAsync();
                if (!resultSwap)
                    return Result.Error(new InvalidOperationException("Unable to deactivate current device to start DFU"));

                // The bootloader is matched at the application address plus one. If nothing
                // matches within 10 seconds, the stage is reported as an error.
                using var searchCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                searchCts.CancelAfter(TimeSpan.FromSeconds(10));
                // The linked token ends the search on caller cancellation or on the timeout. The
                // predicate parses the application address again for each candidate address it is
                // given.
                var deviceResult= await (deviceManager as IBleDeviceByAddress)!.GetDeviceByAddressAsync(addr =>
                {
                    var targetedDeviceAddr = RFDeviceAddress.ParseBytes(lowDevice.Address.GetAddressBytes());
                    return addr == targetedDeviceAddr + 1u;
                }, searchCts.Token).ConfigureAwait(false);
                if (!deviceResult)
                {
                    await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, StageStatus.Error));
                    return Result.Error(new InvalidOperationException("Unable to get DFU-supported device by address"));
                }
                bootloaderLowLevelDevice = deviceResult.Value;
                // The bootloader device gets a new wrapper marked as being in bootloader mode. It
                // copies the NRF type from the original device, so later code sees the same device
                // type.
                var newSession = IglaDevice.Create(bootloaderLowLevelDevice, loggerFactory);
                newSession.UpdateBootloaderMode(true);
                newSession.NRFDeviceType = device.NRFDeviceType;
                // Making the wrapper the current device lets other handlers work with the
                // bootloader while the upload runs. A failure here keeps the swap exception as the
                // inner exception.
                resultSwap = await connectionManager.SwapDeviceAsync(newSession);
                if (!resultSwap)
                    return Result.Error(new InvalidOperationException("Unable to set bootloader device as current in connection manager", resultSwap.Exception));
            }
            else
            {
                bootloaderLowLevelDevice = lowDevice;
            }

            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageBootloaderEnabling, StageStatus.Done));
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.InProgress));
            // The upload needs the DFU uploader extension on whichever low-level device was chosen
            // above, whether the original one or the one found by address.
            if (bootloaderLowLevelDevice is not IBleDfuPacketUploaderExtension)
            {
                await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error));
                return Result.Error(new InvalidOperationException("DFU uploading extension is not supported by this device"));
            }

            // Progress<T> calls this handler on the context captured when it was created, or on
            // the thread pool. It does not await the async lambda, so progress notifications are
            // published without holding up the upload.
            Progress<Percentage> progress= new Progress<Percentage>(async (p) =>
            {
                await mediator.PublishNotificationAsync(new FlashDeviceProgressStatusNotification(p));
            });

            var firmwareInstaller = (bootloaderLowLevelDevice as IBleDfuPacketUploaderExtension)!;

            // Declared outside the try so the finally block can dispose whatever streams were
            // produced, on success, early return or exception.
            Stream? initPacket = null;
            Stream? firmwarePacket = null;
            try
            {
                // Only the Application entry of the manifest is flashed, and its content tells the
                // archive reader which init and firmware packets to extract.
                SecureDfuContent content = request.Manifest.Get(DfuType.Application);
                using (SecureDfuArchiveReader archive = new SecureDfuArchiveReader(new FileInfo(request.Archive)))
                {
                    // The init packet is extracted before the firmware packet. If either fails,
                    // the stage ends as Error and nothing is sent to the device.
                    var initPackageResult = await archive.DecompressInitPacketAsync(content, cancellationToken).ConfigureAwait(false);
                    if (!initPackageResult)
                    {
                        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error));
                        return Result.Error(new InvalidOperationException("Failed to decompress initial package"));
                    }
                    initPacket = initPackageResult.Value;

                    var firmwarePackageResult= await archive.DecompressFirmwarePacketAsync(content, cancellationToken).ConfigureAwait(false);
                    if(!firmwarePackageResult)
                    {
                        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error));
                        return Result.Error(new InvalidOperationException("Failed to decompress firmware package"));
                    }
                    firmwarePacket = firmwarePackageResult.Value;

                    // The uploader reports success as a bool, so a failed upload returns a generic
                    // error with no exception details.
                    bool isSuccess = await firmwareInstaller.UploadDfuPackageAsync(initPacket, firmwarePacket, progress, cancellationToken).ConfigureAwait(false);
                    if (!isSuccess)
                    {
                        await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Error));
                        return Result.Error(new InvalidOperationException("Failed to upload DFU package to device"));
                    }
                }
            }
            finally
            {
                // The streams are disposed here rather than with the archive, because they are
                // assigned inside its using block but may outlive it.
                if (initPacket is not null)
                    await initPacket.DisposeAsync();
                if (firmwarePacket is not null)
                    await firmwarePacket.DisposeAsync();
            }

            // After a successful upload the connection manager is swapped back to its subbed
            // state, as was done before the bootloader search. The result of this swap is ignored,
            // so the request still returns Ok.
            await connectionManager.SwapDeviceToSubbedAsync();
            await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashNRFStage>(FlashNRFStage.StageFirmwareUpload, StageStatus.Done));
            return Result.Ok();
        }
    }
}
