/*
 * Handles SOS button requests for the current device. After the cancellation and session checks,
 * the requested mode picks between writing the SOS mode parameter directly and running the
 * session's SOS training command. SosTraining is internal and static, so other code in the
 * assembly can call it with any session.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    /// <inheritdoc />
    internal sealed class SosButtonHandler : IQueryHandler<SosButtonRequest, Result>
    {
        private readonly IglaConnectionManager connectionManager;

        /// <summary>Construct SOS button handler</summary>
        /// <param name="connectionManager">Connection manager</param>
        public SosButtonHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc />
        public ValueTask<Result> HandleAsync([NotNull] SosButtonRequest request, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return Result.Cancelled(cancellationToken);
            }

            var session = connectionManager.SessionFromCurrentDevice();
            if(!session)
            {
                return Result.Error(session.Exception);
            }
            var s = session.Value;
            // Cleaning mode writes the SOS mode parameter through SosTraining (0xFF, the
            // not-programmed marker); every other mode runs the session's SOS training command.
            if (request.Mode == SosButtonMode.Cleaning)
            {
                return SosTraining(s, cancellationToken);
            }
            // No per-request arguments are passed, so only request.Mode affects what this handler
            // does.
            return s.SosButtonTrainingAsync(CommandArguments.Default, cancellationToken);
        }

        /// <summary>SOS training mode</summary>
        /// <param name="session">IGLA session</param>
        /// <param name="cancellationToken">Cancellation token</param>
        internal static async ValueTask<Result> SosTraining(IglaSession session, CancellationToken cancellationToken)
        {

            // A one-byte write request addressed to the DEST_BRL destination; the value is fixed,
            // so the caller cannot choose what is written.
            var arguments = new SettingWriteRequest<byte>()
            {
                Destination = DEST_CODE.DEST_BRL,
                Parameter = PARAM_ID.PARAM_ID_SOS_BUTTON_MODE,
                Data = 0xFF
            };

            // The token is handed to the write, but the method does not check it before starting.
            var activation = await session.SetParamAsync(arguments, cancellationToken);

            // On success the result is Result.Ok. On failure the write's exception is returned and
            // converted to a failed Result. The Data byte in the reply is not inspected here.
            return activation ? Result.Ok() : activation.Exception;
        }
    }
}
