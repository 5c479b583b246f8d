/*
 * Handles user alternative service button requests, whose Mode is a set of flags. With the Status
 * flag it first reads the button's mode parameter from the device. It then always runs one
 * command, training when the Training flag is set and cleaning otherwise, and maps that command's
 * error to a result code. Status and result go back together in one
 * UserAlternativeServiceButtonResponse, so failures after the session check are reported inside
 * the response, not as a failed Result.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;
using DORNEVAN.Common;
using DORNEVAN.Mediator;
using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Frontend
{
    /// <inheritdoc />
    internal sealed class UserAlternativeServiceButtonHandler : IQueryHandler<UserAlternativeServiceButtonRequest, Result<UserAlternativeServiceButtonResponse>>
    {
        /// <summary>
        /// Byte value of the mode parameter that marks the button as not programmed.
        /// </summary>
        private const byte NotProgrammedButton = 0xFF;

        private readonly IglaConnectionManager connectionManager;

        /// <summary>Construct user alternative service button handler</summary>
        /// <param name="connectionManager">Connection manager</param>
        public UserAlternativeServiceButtonHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc />
        public async ValueTask<Result<UserAlternativeServiceButtonResponse>> HandleAsync(UserAlternativeServiceButtonRequest request, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new OperationCanceledException(cancellationToken);
            }
            var session = connectionManager.SessionFromCurrentDevice();
            if(!session)
            {
                return session.Exception;
            }
            // Defaults: result is always overwritten below, and buttonStatus stays NotAvailable
            // when Status is not requested.
            var result = UserAlternativeServiceButtonResult.NotSupported;
            var buttonStatus = UserAlternativeServiceButtonStatus.NotAvailable;

            var needStatus = request.Mode.HasFlagFast(UserAlternativeServiceButtonMode.Status);
            var switchToTraining = request.Mode.HasFlagFast(UserAlternativeServiceButtonMode.Training);

            var s = session.Value;

            // The read comes before the command, so with both Training and Status set, the status
            // shows the state before training.
            if (needStatus)
            {
                buttonStatus = await ReadButtonStatus(s, cancellationToken);
            }

            Result opeartionResult;
            if (switchToTraining)
            {
                opeartionResult = await s.UserAlternativeServiceButtonTrainingAsync(CommandArguments.Default, cancellationToken);
            }
            else
            {
                // Without the Training flag the cleaning command runs, including for a request
                // that only asks for Status.
                opeartionResult = await s.UserAlternativeServiceButtonCleaningAsync(CommandArguments.Default, cancellationToken);
            }
            // Only NotSupportedException and InvalidOperationException are told apart; any other
            // error, like success, maps to Success.
            if (opeartionResult.ErrorIs<NotSupportedException>())
            {
                result = UserAlternativeServiceButtonResult.NotSupported;
            }
            else if (opeartionResult.ErrorIs<InvalidOperationException>())
            {
                result = UserAlternativeServiceButtonResult.ActivationFailure;
            }
            else
            {
                result = UserAlternativeServiceButtonResult.Success;
            }
            return new UserAlternativeServiceButtonResponse(result, buttonStatus);
        }

        /// <summary>Request to get user alternative service button status</summary>
        /// <param name="session">IGLA session</param>
        /// <param name="cancellationToken">Cancellation token</param>
        internal static async Task<UserAlternativeServiceButtonStatus> ReadButtonStatus(IglaSession session, CancellationToken cancellationToken)
        {
            var arguments = new SettingReadRequest<byte>()
            {
                Destination = DEST_CODE.DEST_BRL,
                Parameter = PARAM_ID.PARAM_ID_USER_ALTERNATIVE_SERVICE_BUTTON_MODE
            };

            // A failed read gives NotAvailable. Otherwise 0xFF (NotProgrammedButton) gives Unset,
            // and any other byte, such as 0x02, gives Set.
            var status = await session.GetParamAsync(arguments, cancellationToken);
            if (!status)
            {
                return UserAlternativeServiceButtonStatus.NotAvailable;
            }
            return status.Value.Data != NotProgrammedButton ? UserAlternativeServiceButtonStatus.Set : UserAlternativeServiceButtonStatus.Unset;
        }
    }
}
