/*
 * Wraps another interop so that each write is followed by a device reset, while reads pass
 * straight through. ToDeviceAsync writes through the inner interop, resets through the mediator,
 * pauses one second, reloads device info, and then returns the inner write's result. If the reset
 * step reports false, an invalid result is returned instead, even though the write has already
 * been sent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class RestartDeviceOnParamSetDeviceInteroperability : ISettingDeviceInteroperability
	{
		private readonly ISettingDeviceInteroperability interoper;

		public RestartDeviceOnParamSetDeviceInteroperability(ISettingDeviceInteroperability interoper)
		{
			this.interoper = interoper ?? throw new ArgumentNullException(nameof(interoper));
		}

		public Task<InteropResult>FromDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct)
		{
			return interoper.FromDeviceAsync(mediator, deviceProperties, ct);
		}

		public async Task<InteropResult>ToDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, byte[] input, CancellationToken ct)
		{
			var result = await interoper.ToDeviceAsync(mediator, deviceProperties, input, ct).FreeContext();

			if(!await RebootDeviceAsync(mediator, ct).FreeContext())
			{
				return InteropResult.InvalidResult();
			}

			// Pauses for one second before the device info is reloaded; neither this wait nor
			// ReloadInfoAsync receives ct.
			await TimeSpan.FromSeconds(1);

			await mediator.ReloadInfoAsync();

			return result;
		}

		/// <summary>
		/// Returns false without resetting when ct is already cancelled. After the reset it also
		/// returns false for an invalid session, protocol or result; otherwise it returns the reset
		/// reply's own boolean.
		/// </summary>
		private static async Task<bool>RebootDeviceAsync(MediatorService mediator, CancellationToken ct)
		{
			if(ct.IsCancellationRequested)
			{
				return false;
			}

			var mejor = await mediator.StmResetAsync(ct).FreeContext();

			if(!mejor.IsValidDeviceSessionAndProtocol())
			{
				return false;
			}

			if(mejor.IsInvalidResult())
			{
				return false;
			}

			return mejor.Result;
		}
	}
}
