/*
 * Reads and writes one device parameter, chosen by a server code and a parameter id, through the
 * mediator's get and set calls. Each reply is wrapped as a successful InteropResult carrying the
 * reply's data, access right and type.
 */
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class DefaultGetSetParamDeviceInteroperability : AbstractSettingDeviceInteroperability
	{
		public SERVER_CODE_TYPE Server { get; }
		public PARAM_ID_TYPE ParamId { get; }

		public DefaultGetSetParamDeviceInteroperability(SERVER_CODE_TYPE server, PARAM_ID_TYPE paramId)
		{
			Server = server;
			ParamId = paramId;
		}

		protected override async Task<InteropResult>OnFromDeviceAsync(
			MediatorService mediator,
			IDeviceProperties deviceProperties,
			CancellationToken ct)
		{
			// The result is always built with ValidResult, so Success is true whenever the
			// mediator call returns without throwing.
			var result = await mediator.GetParamAsync(Server, ParamId, ct);

			return InteropResult.ValidResult(result.ParamData, result.AccessRight, result.ParamType);
		}

		protected override async Task<InteropResult>OnToDeviceAsync(
			MediatorService mediator,
			IDeviceProperties deviceProperties,
			byte[] input,
			CancellationToken ct)
		{
			// The returned data comes from the set reply rather than from input, so it shows what
			// the reply reports back after the write.
			var result = await mediator.SetParamAsync(Server, ParamId, input, ct);

			return InteropResult.ValidResult(result.ParamData, result.AccessRight, result.ParamType);
		}
	}
}
