/*
 * Flashes firmware onto the device of the current connection session as a fixed sequence of
 * stages: jump to bootloader, erase flash, write data in 256-byte blocks, write CRC, then reboot.
 * RunAsync publishes InProgress and Done notifications for each stage through the mediator.
 * Subclasses supply the device-specific work through the abstract On* hooks, and the private
 * wrappers turn cancellation and exceptions from those hooks into StageResult values. The first
 * stage that does not succeed stops the run: the save/disconnect hook is called with the failure
 * flag, that stage's final status is published, and an error result is returned. Erase, write and
 * CRC all derive their address range from the metadata start address and the same payload bytes.
 */
using System.Diagnostics.CodeAnalysis;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands.Data;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Common.Buffers;
using DORNEVAN.Mediator;

using Author.GlobalConf;


using Gress;

using IglaLib;
using IglaLib.StmX;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend.Services;

internal abstract class BasePlatformXFlashingService : ILegacyFlashingService<FlashDevicePlatformXRequest>
{
	private readonly MediatorService                      mediator;
	private readonly IglaConnectionManager                connectionManager;
	/// <summary>
	/// Argument passed to ModeChangedAsync just before the write stage; static, so every instance
	/// shares it.
	/// </summary>
	private static readonly CommandArguments<CMD_NRF_ID_MODE> ModeChangedSingleArg = new CommandArguments<CMD_NRF_ID_MODE> { Input = CMD_NRF_ID_MODE.completed_last_try, DeviceTimings = DeviceTimings.Default };
	private static readonly CommandArguments DefaultCommandArgument = new CommandArguments { MaxRetryCount = 3, DeviceTimings = DeviceTimings.Default };

	public BasePlatformXFlashingService([NotNull] MediatorService mediator, [NotNull] IglaConnectionManager connectionManager)
	{
		this.mediator          = mediator          ?? throw new ArgumentNullException(nameof(mediator));
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
	}

	public async ValueTask<Result> RunAsync([NotNull] FlashDevicePlatformXRequest request, CancellationToken cancellationToken)
	{
		// A cancellation seen before any work is reported against the bootloader stage, the first
		// stage. No session exists yet, so the save/disconnect hook is not called.
		if (cancellationToken.IsCancellationRequested)
		{
			return await NotifyCancelledAndReturnResult(FlashClassicStage.StageJumpToBootloader, cancellationToken);
		}

		Result<IglaSession> iglaSessionResult = connectionManager.SessionFromCurrentDevice();

		if (! iglaSessionResult)
		{
			// A failed session lookup is also published as Cancelled, and the lookup's own
			// exception is returned.
			return await NotifyCancelledAndReturnResult(FlashClassicStage.StageJumpToBootloader, iglaSessionResult.Exception);
		}

		IglaSession session = iglaSessionResult.Value;

		if (session.Device == null)
		{
			return await NotifyCancelledAndReturnResult(FlashClassicStage.StageJumpToBootloader, new InvalidOperationException("Unable to get usable device from current session"));
		}

		// These device properties are read before the jump. Only deviceType and nrfVersion are
		// used afterwards, in the mode-change check before writing.
		DeviceTypeIdentity deviceType   = session.Device.NRFDeviceType;
		FirmwareNumericVersion  nrfVersion  = session.Device.NRFVersionProperty.Value;
		var     lastTryMode = session.Device.BootloaderModeProperty.Value;

		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageJumpToBootloader, StageStatus.InProgress));

		StageResult jumpResult = await JumpToBootloaderAsync(session, cancellationToken);

		// Any non-success result is mapped to a stage status. The session is handed to the
		// save/disconnect hook, and the exception is returned through Result's conversion.
		if (jumpResult != StageResult.Success)
		{
			StageStatus jumpStatus = jumpResult.ToStageStatus();
			await FinishWithStatusAsync(session, FlashClassicStage.StageJumpToBootloader, jumpStatus);
			return new InvalidOperationException("Failed to jump to bootloade mode on device");
		}

		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageJumpToBootloader, StageStatus.Done));
		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageEraseFlash,     StageStatus.InProgress));

		StageResult eraseResult = await EraseFlashAsync(session, request.Metadata, request.Binaries, cancellationToken);
		if (eraseResult != StageResult.Success)
		{
			StageStatus eraseTypeStatus = eraseResult.ToStageStatus();
			await FinishWithStatusAsync(session, FlashClassicStage.StageEraseFlash, eraseTypeStatus);
			return new InvalidOperationException("Failed to erase flash memory device");
		}

		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageEraseFlash, StageStatus.Done));

		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteData, StageStatus.InProgress));

		// The mode change runs only for devices that have an NRF part and whose NRF version passes
		// GreatherOrEqualsTo(7, 9). Its outcome is not checked, so the write stage starts either
		// way.
		if (deviceType.IsDeviceWithoutNRF() == false && nrfVersion.GreatherOrEqualsTo(7, 9))  
		{
			await session.ModeChangedAsync(ModeChangedSingleArg, cancellationToken);
		}

		StageResult writeFlashResult = await WriteFirmwareAsync(session, request.Metadata, request.Binaries, cancellationToken); 

		if (writeFlashResult != StageResult.Success)
		{
			StageStatus writeFlashStatus = writeFlashResult.ToStageStatus();
			await FinishWithStatusAsync(session, FlashClassicStage.StageWriteData, writeFlashStatus);
			return new InvalidOperationException("Failed to write firmware to device");
		}

		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteData, StageStatus.Done));
		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteCrc, StageStatus.InProgress));

		StageResult writeCRCResult = await WriteCRCAsync(session, request.Metadata, request.Binaries, cancellationToken);
		if (writeCRCResult != StageResult.Success)
		{
			StageStatus writeFlashStatus = writeCRCResult.ToStageStatus();
			await FinishWithStatusAsync(session, FlashClassicStage.StageWriteCrc, writeFlashStatus);
			return new InvalidOperationException("Failed to write CRC contents to device");
		}

		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageWriteCrc, StageStatus.Done));
		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(FlashClassicStage.StageReboot,   StageStatus.InProgress));

		// The reboot stage has no hook of its own: it calls the save/disconnect hook with
		// flashingFailed false, then publishes Done.
		await FinishWithStatusAsync(session, FlashClassicStage.StageReboot, StageStatus.Done);
		return Result.Ok();
	}

	/// <summary>
	/// Both overloads publish Cancelled for the given stage. This one returns the supplied
	/// exception, while the token overload returns an OperationCanceledException carrying the
	/// token.
	/// </summary>
	private async ValueTask<Result> NotifyCancelledAndReturnResult(FlashClassicStage stage, Exception exception)
	{
		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(stage, StageStatus.Cancelled));
		return Result.Error(exception);
	}

	private async ValueTask<Result> NotifyCancelledAndReturnResult(FlashClassicStage stage, CancellationToken token)
	{
		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(stage, StageStatus.Cancelled));
		return new OperationCanceledException(token);
	}

	#region Platform X Stage jump to bootloader

	/// <summary>
	/// If the token is already cancelled, the hook is never called. A TaskCanceledException becomes
	/// Interrupted. Any other exception becomes Failure, including an OperationCanceledException
	/// that is not a TaskCanceledException.
	/// </summary>
	private async ValueTask<StageResult> JumpToBootloaderAsync(IglaSession session, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
		{
			return StageResult.Interrupted;
		}

		try
		{
			return await OnJumpToBootloaderAsync(session, cancellationToken);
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

	protected abstract ValueTask<StageResult> OnJumpToBootloaderAsync(IglaSession iglaSession, CancellationToken cancellationToken);

	#endregion

	#region Stage Erase Flash

	private async ValueTask<StageResult> EraseFlashAsync(IglaSession session, MetadataSection metadata, XBinBinaries binaries, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
		{
			return StageResult.Interrupted;
		}

		try
		{
			// The erase range starts at the metadata start address and covers exactly the payload
			// bytes left after the header and metadata are skipped.
			ReadOnlyMemory<byte> firmware       = binaries.SkipHeaderAndMetadataAndTakeBinariesBytes();
			var                  eraseFlashData = new EraseFlashData(metadata.StartAddress, firmware.Length);
			return await OnEraseFlashAsync(session, eraseFlashData, cancellationToken);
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


	protected abstract ValueTask<StageResult> OnEraseFlashAsync(IglaSession iglaSession, EraseFlashData eraseFlashData, CancellationToken cancellationToken);
	#endregion

	#region Stage Write Firmware

	private async ValueTask<StageResult> WriteFirmwareAsync(IglaSession session, MetadataSection metadata, XBinBinaries binaries, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
		{
			return StageResult.Interrupted;
		}

		// Progress<T> posts each report to the captured synchronization context, or to the thread
		// pool if there is none. The async lambda is not awaited, so notifications can arrive out
		// of order or after this method has returned.
		IProgress<Percentage> progress = new Progress<Percentage>(async p =>
		                                        {
			                                        await mediator.PublishNotificationAsync(new FlashDeviceProgressStatusNotification(p));
		                                        });

		// Splits the payload into packets of 256 bytes; the last packet holds the remainder and
		// can be shorter.
		ReadOnlyMemoryPacketizer<byte> firmwareSequence = binaries.SkipHeaderAndMetadataAndTakeBinariesBytes().Packetize(256);
		var baseAddress = metadata.StartAddress;
		foreach (ReadOnlyMemoryPacket<byte> block in firmwareSequence)
		{
			var data         = new WriteFlashData(baseAddress, block);
			StageResult result;
			try
			{
				// Cancellation is checked only once, before the loop. After that it is left to the
				// hook, which can return Interrupted or throw.
				result = await OnWriteFirmwareAsync(session, data, cancellationToken);
			}
			catch (TaskCanceledException)
			{
				return StageResult.Interrupted;
			}
			catch (Exception)
			{
				return StageResult.Failure;
			}

			// Only Success moves on to the next block; either other result ends the stage at once,
			// and later blocks are not written.
			if (result == StageResult.Interrupted)
			{
				return StageResult.Interrupted;
			}

			if (result == StageResult.Failure)
			{
				return StageResult.Failure;
			}

			// The address advances by the actual packet size. For example, 600 bytes at 0x08004000
			// are written as 256, 256 and 88 bytes at 0x08004000, 0x08004100 and 0x08004200.
			// Progress then reports 1/3, 2/3 and 3/3.
			baseAddress += (uint)block.Size;
			progress.Report(Percentage.FromFraction((double)(block.Index + 1) / firmwareSequence.Count));
		}

		// The closing 100% report is also the only progress sent when the payload is empty and the
		// loop never runs.
		progress.Report(Percentage.FromValue(100));
		return StageResult.Success;
	}

	protected abstract ValueTask<StageResult> OnWriteFirmwareAsync(IglaSession iglaSession, WriteFlashData writeFlashData, CancellationToken cancellationToken);

	#endregion

	#region Stage Write CRC

	/// <summary>
	/// Unlike the other stage wrappers this one is protected, so subclasses can call it directly;
	/// it still applies the same cancellation and exception mapping.
	/// </summary>
	protected async ValueTask<StageResult> WriteCRCAsync(IglaSession session, MetadataSection metadata, XBinBinaries binaries, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
		{
			return StageResult.Interrupted;
		}

		try
		{
			ReadOnlyMemory<byte> firmware = binaries.SkipHeaderAndMetadataAndTakeBinariesBytes();
				var                addr     = metadata.StartAddress;
				// The end address is inclusive: start plus length minus one. For example, start
				// 0x1000 with 0x400 bytes gives an end of 0x13FF. With an empty payload, the uint
				// arithmetic yields start minus one.
				var                crcData  = new CRCData<uint>(addr, addr+(uint)firmware.Length-1, metadata.CRC);
			return await OnWriteCRCAsync(session, crcData, cancellationToken);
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

	protected abstract ValueTask<StageResult> OnWriteCRCAsync(IglaSession iglaSession, CRCData<uint> crcData, CancellationToken cancellationToken);

	#endregion

	#region Save and finish

	private async ValueTask FinishWithStatusAsync([NotNull] IglaSession session, FlashClassicStage stage, StageStatus status)
	{
		// This flag becomes the hook's flashingFailed argument, so both error and cancelled
		// statuses count as failed.
		var isError = status.IsErrorOrCancelled();

		// The hook gets CancellationToken.None so it still runs after the caller has cancelled. It
		// runs before the final status is published, and its StageResult is ignored.
		await OnRequestSaveDisconnectAsync(session, isError, CancellationToken.None);
		await mediator.PublishNotificationAsync(new FlashDeviceStageStatusNotification<FlashClassicStage>(stage, status));
	}
	/// <summary>
	/// Called once per run that reaches a session. flashingFailed is true when the run stopped at a
	/// failed or cancelled stage and false after a full flash.
	/// </summary>
	protected abstract ValueTask<StageResult> OnRequestSaveDisconnectAsync(IglaSession iglaSession, bool flashingFailed, CancellationToken cancellationToken);
		

	#endregion
}
