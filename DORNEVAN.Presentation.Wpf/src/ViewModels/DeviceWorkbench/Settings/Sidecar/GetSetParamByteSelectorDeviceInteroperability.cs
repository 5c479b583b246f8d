/*
 * Wraps another interop and returns only a slice of the bytes it reads: startIndex bytes are
 * skipped, then at most byteLength bytes are kept. Access right and type are copied from the inner
 * result. Writing is not supported.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class GetSetParamByteSelectorDeviceInteroperability : ISettingDeviceInteroperability
	{
		private readonly ISettingDeviceInteroperability interoper;
		private readonly int skip;
		private readonly int take;

		public GetSetParamByteSelectorDeviceInteroperability(int startIndex, int byteLength, ISettingDeviceInteroperability getSetParamDeviceInteroperability)
		{
			this.skip = startIndex;
			this.take = byteLength;

			this.interoper = getSetParamDeviceInteroperability ?? throw new ArgumentNullException(nameof(getSetParamDeviceInteroperability));
		}

		public async Task<InteropResult>FromDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, CancellationToken ct)
		{
			var result = await interoper.FromDeviceAsync(mediator, deviceProperties, ct);

			// A failed read is passed back as is, with its full data.
			if(!result.Success)
			{
				return result;
			}

			// Example: with 8 bytes read, startIndex 2 and byteLength 4 give bytes 2 to 5, while
			// startIndex 6 gives only bytes 6 and 7. A start past the end gives an empty array,
			// and a negative startIndex skips nothing.
			var hwr = result.Data.Skip(skip).Take(take).ToArray();

			return new InteropResult(true, hwr, result.Access, result.Type);
		}

		public Task<InteropResult>ToDeviceAsync(MediatorService mediator, IDeviceProperties deviceProperties, byte[] input, CancellationToken ct)
		{
			// The exception is thrown synchronously at the call, not as a faulted task.
			throw new NotSupportedException();
		}
	}
}
