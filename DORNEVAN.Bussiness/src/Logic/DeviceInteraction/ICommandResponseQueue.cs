/*
 * Defines a queue of device responses that can be reset, awaited item by item with or without a
 * timeout, and streamed through the default-implemented ReceiveUntilCancelledAsync.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DORNEVAN.Common;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction;

internal interface ICommandResponseQueue
{
	void Reset();

	ValueTask<OptionalValue<DeviceData>> WaitNextAsync(CancellationToken cancellationToken);

	ValueTask<OptionalValue<DeviceData>> WaitNextAsync(TimeSpan timeout, CancellationToken cancellationToken);

	public async IAsyncEnumerable<DeviceData> ReceiveUntilCancelledAsync([EnumeratorCancellation] CancellationToken ct)
	{
		// Empty optionals are skipped rather than ending the stream, so the sequence ends only
		// when the token is cancelled or WaitNextAsync throws.
		while (!ct.IsCancellationRequested)
		{
			var responseOptional = await WaitNextAsync(ct);
			if (!responseOptional.HasValue)
			{
				continue;
			}

			yield return responseOptional.Value;
		}
	}
}
