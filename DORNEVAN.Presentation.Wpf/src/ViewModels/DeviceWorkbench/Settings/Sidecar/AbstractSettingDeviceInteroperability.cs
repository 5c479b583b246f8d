/*
 * Base for setting interop objects that read a parameter from a device and write one back. The
 * public FromDeviceAsync and ToDeviceAsync check their arguments, then hand off to the protected
 * abstract OnFromDeviceAsync and OnToDeviceAsync that subclasses implement. These methods are not
 * async, so a null argument throws at the call itself rather than inside the returned task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public abstract class AbstractSettingDeviceInteroperability : ISettingDeviceInteroperability
	{
		public Task<InteropResult>FromDeviceAsync(
			MediatorService mediator,
			IDeviceProperties deviceProperties,
			CancellationToken ct)
		{
			if(mediator == null)
			{
				throw new ArgumentNullException(nameof(mediator));
			}

			if(deviceProperties == null)
			{
				throw new ArgumentNullException(nameof(deviceProperties));
			}

			return OnFromDeviceAsync(mediator, deviceProperties, ct);
		}

		public Task<InteropResult>ToDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, byte[] input, CancellationToken ct)
		{
			if(mediator == null)
			{
				throw new ArgumentNullException(nameof(mediator));
			}

			if(deviceProperties == null)
			{
				throw new ArgumentNullException(nameof(deviceProperties));
			}

			// Only a null input is rejected, so subclasses may receive a zero-length array and
			// must handle it.
			if(input == null)
			{
				throw new ArgumentNullException(nameof(input));
			}

			return OnToDeviceAsync(mediator, deviceProperties, input, ct);
		}

		/// <summary>
		/// Implementations can rely on mediator and deviceProperties being non-null; ct is passed
		/// through unchecked, so cancellation is up to them.
		/// </summary>
		protected abstract Task<InteropResult>OnFromDeviceAsync(
			MediatorService mediator,
			IDeviceProperties deviceProperties,
			CancellationToken ct);

		protected abstract Task<InteropResult>OnToDeviceAsync(
			MediatorService mediator,
			IDeviceProperties deviceProperties,
			byte[] input,
			CancellationToken ct);
	}
}
