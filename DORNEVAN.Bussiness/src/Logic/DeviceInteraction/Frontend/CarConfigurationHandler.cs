/*
 * Reads the car configuration identifier and name from the current device as two parameter reads
 * to destination V, and returns them as one response. Both reads run in sequence before either
 * result is checked. If either fails, the response carries hash 0 and the text "<N/A>". Otherwise
 * the name bytes are decoded as UTF-8.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Api = DORNEVAN.Bussiness.Api.DeviceInteraction;
using Common = DORNEVAN.Common;

internal sealed class CarConfigurationHandler : IQueryHandler<Api.CarConfigurationRequest, Common.Result<Api.CarConfigurationResponse>>
{
	private readonly IglaConnectionManager connectionManager;

	public CarConfigurationHandler(IglaConnectionManager connectionManager)
	{
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
	}

	public async ValueTask<Common.Result<Api.CarConfigurationResponse>> HandleAsync([NotNull] Api.CarConfigurationRequest request, CancellationToken ct = default)
	{
		uint configurationHash = 0;
		var configurationName = string.Empty;
		// Cancellation returns a successful response with hash 0 and an empty name, not an error.
		if (ct.IsCancellationRequested)
		{
			return new Api.CarConfigurationResponse(configurationHash, configurationName);
		}

		var sessionResult = this.connectionManager.SessionFromCurrentDevice();
		if (!sessionResult)
		{
			return Result.Error<Api.CarConfigurationResponse>(sessionResult.Exception!);
		}

		// Both reads share this 2-second timeout and a maximum retry count of 4.
		var timeout = TimeSpan.FromSeconds(2);
		// The typed uint read yields the identifier directly in Data. The untyped read below
		// yields raw bytes for the name.
		var getConfigIdParamRequest = new SettingReadRequest<uint>
		{
			Destination = DEST_CODE.V,
			Parameter = PARAM_ID.PAR_ID_127,
			MaxRetryCount = 4,
			Timeout = timeout
		};

		var getConfigNameRequest = new SettingReadRequest
		{
			Destination = DEST_CODE.V,
			Parameter = PARAM_ID.PAR_ID_147,
			MaxRetryCount = 4,
			Timeout = timeout
		};

		var session = sessionResult.Value;
		var getConfigIdResponse = await session.GetParamAsync(getConfigIdParamRequest, ct);
		var getConfigNameResponse = await session.GetParamAsync(getConfigNameRequest, ct);
		// Either failure gives the same fallback, so a failed name read also hides an identifier
		// that was read successfully.
		if (!getConfigIdResponse)
		{
			return new Api.CarConfigurationResponse(configurationHash, "<N/A>");
		}

		if (!getConfigNameResponse)
		{
			return new Api.CarConfigurationResponse(configurationHash, "<N/A>");
		}

		configurationName = Encoding.UTF8.GetString(getConfigNameResponse.Value.Data);
		return new Api.CarConfigurationResponse(getConfigIdResponse.Value.Data, configurationName);
	}
}
