/*
 * Reads autostart data from the current device's session, fetching only the parts selected by the
 * request flags: descriptor id, input block and output block. Each part is read on its own. A
 * failed read leaves that part at its default (id 0 or an empty array) instead of failing the
 * request. Only a missing session becomes an error result. The response echoes the request flags,
 * so the flags say what was asked for, not what was read.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;

internal sealed class AutostartDataHandler : IQueryHandler<Api.AutostartDataRequest, Result<Api.AutostartDataResponse>>
{
	private readonly IglaConnectionManager connectionManager;

	public AutostartDataHandler(IglaConnectionManager connectionManager)
	{
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
	}

	public async ValueTask<Result<Api.AutostartDataResponse>> HandleAsync(Api.AutostartDataRequest request, CancellationToken ct = default)
	{
		// These defaults are what the response carries for any part whose flag is unset or whose
		// read fails.
		uint id = 0;
		var input = Array.Empty<byte>();
		var output = Array.Empty<byte>();
		if (ct.IsCancellationRequested)
		{
			// Cancellation yields a successful result with default flags, id 0 and empty arrays,
			// not a cancelled result.
			return new Api.AutostartDataResponse(default, id, input, output);
		}

		var sessionResult = this.connectionManager.SessionFromCurrentDevice();
		if (!sessionResult)
		{
			return Result.Error<Api.AutostartDataResponse>(sessionResult.Exception!);
		}

		var session = sessionResult.Value;
		if (request.Flags.HasFlag(Api.AutostartDataFlags.Id))
		{
			var idResult = await IglaSessionAutostartService.GetAutostartDescriptorId(session, ct);
			if (idResult)
			{
				id = idResult.Value;
			}
		}

		// The null-forgiving access relies on a session from SessionFromCurrentDevice always
		// carrying a device.
		var type = session.Device!.NRFDeviceType;
		if (request.Flags.HasFlag(Api.AutostartDataFlags.In))
		{
			// For these three families the input source depends on the AZ control mode: CONTROL
			// reads the Std block, and any other mode reads the In block. If the mode read itself
			// fails, input stays empty. All other device types read the In block directly.
			if (type.IsIglaXFamilyDescriptor() || type.IsIglaX2FamilyDescriptor() || type.IsAutostartFDFamilyDevice())
			{
				var azCtlModeResult = await IglaSessionAutostartService.GetAzCtlMode(session, ct);
				if (azCtlModeResult)
				{
					Result<byte[]> inputResult;
					if (azCtlModeResult.Value == AZ_CTL_MODE.AZ_CTL_MODE_CONTROL)
					{
						inputResult = await IglaSessionAutostartService.GetAutostartStd(session, ct);
					}
					else
					{
						inputResult = await IglaSessionAutostartService.GetAutostartIn(session, ct);
					}

					if (inputResult)
					{
						input = inputResult.Value;
					}
				}
			}
			else
			{
				var inputResult = await IglaSessionAutostartService.GetAutostartIn(session, ct);
				if (inputResult)
				{
					input = inputResult.Value;
				}
			}
		}

		if (request.Flags.HasFlag(Api.AutostartDataFlags.Out))
		{
			var outputResult = await IglaSessionAutostartService.GetAutostartOut(session, ct);
			if (outputResult)
			{
				output = outputResult.Value;
			}
		}

		// Example: flags In|Out with a failed In read returns In|Out, an empty input array and the
		// output bytes.
		return new Api.AutostartDataResponse(request.Flags, id, input, output);
	}
}
