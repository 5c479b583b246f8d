/*
 * Resets autostart data on the current device for the parts chosen by the request flags, and
 * reports as flags which resets succeeded. The input reset follows the same mode rule as
 * AutostartDataHandler. Here the mode-dependent path is picked by IsIglaXDevice alone rather than
 * the three family checks. A failed reset does not stop the others; it just leaves its flag out of
 * the result.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;

internal sealed class AutostartResetDataHandler : IQueryHandler<Api.AutostartResetDataRequest, Result<Api.AutostartDataFlags>>
{
	private readonly IglaConnectionManager connectionManager;

	public AutostartResetDataHandler(IglaConnectionManager connectionManager)
	{
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
	}

	public async ValueTask<Result<Api.AutostartDataFlags>> HandleAsync(Api.AutostartResetDataRequest request, CancellationToken cancellationToken)
	{
		if (cancellationToken.IsCancellationRequested)
		{
			// Returning the exception converts to an error Result, so cancellation is reported as
			// a failure rather than as empty flags.
			return new OperationCanceledException(cancellationToken);
		}

		var sessionResult = this.connectionManager.SessionFromCurrentDevice();
		if (!sessionResult)
		{
			return Result.Error<Api.AutostartDataFlags>(sessionResult.Exception!);
		}

		// Starts at None, and each successful reset ORs its flag in. Example: request In|Out where
		// the In reset fails and the Out reset succeeds gives Out.
		var responseFlags = Api.AutostartDataFlags.None;
		var session = sessionResult.Value;
		var type = session.Device!.NRFDeviceType;
		if (request.Flags.HasFlag(Api.AutostartDataFlags.In))
		{
			if (type.IsIglaXDevice())
			{
				var azCtlModeResult = await IglaSessionAutostartService.GetAzCtlMode(session, cancellationToken);
				if (azCtlModeResult)
				{
					Result resetResult;
					// CONTROL mode resets the Std block and any other mode resets the In block.
					// Either success is reported as the In flag.
					if (azCtlModeResult.Value == AZ_CTL_MODE.AZ_CTL_MODE_CONTROL)
					{
						resetResult = await IglaSessionAutostartService.ResetAutostartStd(session, cancellationToken);
					}
					else
					{
						resetResult = await IglaSessionAutostartService.ResetAutostartIn(session, cancellationToken);
					}

					if (resetResult)
					{
						responseFlags |= Api.AutostartDataFlags.In;
					}
				}
			}
			else
			{
				var resetResult = await IglaSessionAutostartService.ResetAutostartIn(session, cancellationToken);
				if (resetResult)
				{
					responseFlags |= Api.AutostartDataFlags.In;
				}
			}
		}

		if (request.Flags.HasFlag(Api.AutostartDataFlags.Out))
		{
			var resetResult = await IglaSessionAutostartService.ResetAutostartOut(session, cancellationToken);
			if (resetResult)
			{
				responseFlags |= Api.AutostartDataFlags.Out;
			}
		}

		// A successful Result can still carry None when every requested reset failed.
		return responseFlags;
	}
}
