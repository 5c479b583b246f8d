/*
 * Switches the current device into DFU mode by sending a mode-change command through its session,
 * with DFU as the input and default device timings. The method is not async. Its early exits are
 * wrapped in completed ValueTasks, and on the normal path the session's own ValueTask is returned
 * directly as the handler result.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend;

using Common = DORNEVAN.Common;

internal sealed class DFUModeSwitchHandler : IQueryHandler<DFUModeSwitchRequest, Common.Result>
{
	private readonly IglaConnectionManager connectionManager;

	public DFUModeSwitchHandler(IglaConnectionManager connectionManager)
	{
		this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
	}

    public ValueTask<Result> HandleAsync(DFUModeSwitchRequest request, CancellationToken cancellationToken)
    {
      if (cancellationToken.IsCancellationRequested)
      {
          // Cancellation is checked only before the command is built. After that, the token is
          // handed to ModeChangedAsync.
          return ValueTask.FromResult(Result.Cancelled(cancellationToken));
      }

      var sessionResult = this.connectionManager.SessionFromCurrentDevice();
      if (!sessionResult)
      {
          return ValueTask.FromResult(Result.Error(sessionResult.Exception!));
      }

      var session = sessionResult.Value;
      var arguments = new CommandArguments<CMD_NRF_ID_MODE>
      {
          Input = CMD_NRF_ID_MODE.DFU,
          DeviceTimings = DeviceTimings.Default
      };
      // Whatever ModeChangedAsync reports, success or failure, is passed to the caller unchanged.
      return session.ModeChangedAsync(arguments, cancellationToken);
    }
}
