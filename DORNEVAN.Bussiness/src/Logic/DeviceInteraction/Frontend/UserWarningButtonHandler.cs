/*
 * Handles user warning button requests: reading whether the button is programmed, starting button
 * training, or erasing the button by writing the not-programmed value. Mode is tested as flags in
 * the order Status, Training, Erase, and only the first flag set is acted on, so a request with
 * Status and Erase only reads. Outcomes are folded into a UserWarningButtonResponse of result and
 * status, and failures after the session check are reported inside it rather than as a failed
 * Result.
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
    internal sealed class UserWarningButtonHandler : IQueryHandler<UserWarningButtonRequest, Result<UserWarningButtonResponse>>
    {
        /// <summary>
        /// Byte stored in the warning button mode parameter when no button is programmed; erase
        /// writes it and status reads compare against it.
        /// </summary>
        private const byte NotProgrammedButton = 0xFF;

        private readonly IglaConnectionManager connectionManager;

        /// <summary>Construct User Warning Button handler</summary>
        /// <param name="connectionManager">Connection manager</param>
        public UserWarningButtonHandler(IglaConnectionManager connectionManager)
        {
            this.connectionManager = connectionManager ?? throw new ArgumentNullException(nameof(connectionManager));
        }

        /// <inheritdoc />
        public async ValueTask<Result<UserWarningButtonResponse>> HandleAsync(UserWarningButtonRequest request, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return new OperationCanceledException(cancellationToken);
            }
            var session = connectionManager.SessionFromCurrentDevice();
            if (!session)
            {
                return session.Exception;
            }
            // When Mode has none of the three flags, these defaults are returned: NotSupported and
            // NotAvailable.
            var result = UserWarningButtonResult.NotSupported;
            var buttonStatus = UserWarningButtonStatus.NotAvailable;

            var s = session.Value;

            if (request.Mode.HasFlagFast(UserWarningButtonMode.Status))
            {
                buttonStatus = await ReadButtonStatus(s, cancellationToken);
                // Success here only means the read was attempted; a failed read shows up as
                // NotAvailable in the status.
                result = UserWarningButtonResult.Success;
            }
            else if (request.Mode.HasFlagFast(UserWarningButtonMode.Training))
            {
                Result operationResult = await s.UserWarningButtonTrainingAsync(CommandArguments.Default, cancellationToken);
                // Same mapping as the erase branch: NotSupportedException to NotSupported,
                // InvalidOperationException to ActivationFailure, anything else to Success.
                if (operationResult.ErrorIs<NotSupportedException>())
                {
                    result = UserWarningButtonResult.NotSupported;
                }
                else if (operationResult.ErrorIs<InvalidOperationException>())
                {
                    result = UserWarningButtonResult.ActivationFailure;
                }
                else
                {
                    result = UserWarningButtonResult.Success;
                }
            }
            else if (request.Mode.HasFlagFast(UserWarningButtonMode.Erase))
            {
                // UserWarningButtonErase returns exactly these two exception types on failure, so
                // both branches below can be reached.
                Result operationResult = await UserWarningButtonErase(s, cancellationToken);
                if (operationResult.ErrorIs<NotSupportedException>())
                {
                    result = UserWarningButtonResult.NotSupported;
                }
                else if (operationResult.ErrorIs<InvalidOperationException>())
                {
                    result = UserWarningButtonResult.ActivationFailure;
                }
                else
                {
                    result = UserWarningButtonResult.Success;
                }
            }

            return new UserWarningButtonResponse(result, buttonStatus);
        }

        /// <summary>Request user warning button status</summary>
        /// <param name="session">IGLA session</param>
        /// <param name="cancellationToken">Cancellation token</param>
        internal static async Task<UserWarningButtonStatus> ReadButtonStatus(IglaSession session, CancellationToken cancellationToken)
        {
            var arguments = new SettingReadRequest<byte>()
            {
                Destination = DEST_CODE.DEST_BRL,
                Parameter = PARAM_ID.PARAM_ID_WARNING_BUTTON_MODE
            };

            var status = await session.GetParamAsync(arguments, cancellationToken);
            // Example: data 0xFF gives Unset and 0x01 gives Set, while a failed read gives
            // NotAvailable.
            if (!status)
            {
                return UserWarningButtonStatus.NotAvailable;
            }
            return status.Value.Data != NotProgrammedButton ? UserWarningButtonStatus.Set : UserWarningButtonStatus.Unset;
        }

        /// <summary>Request to erase user warning button</summary>
        /// <param name="session">IGLA session</param>
        /// <param name="cancellationToken">Cancellation token</param>
        internal static async Task<Result> UserWarningButtonErase(IglaSession session, CancellationToken cancellationToken)
        {
            var arguments = new SettingWriteRequest<byte>()
            {
                Destination = DEST_CODE.DEST_BRL,
                Parameter = PARAM_ID.PARAM_ID_WARNING_BUTTON_MODE,
                Data = NotProgrammedButton
            };

            // The write's reply carries a Data byte, which is checked below.
            var activation = await session.SetParamAsync(arguments, cancellationToken);
            if (!activation)
            {
                // Any failed write, whatever its cause, is reported as NotSupportedException,
                // which the handler turns into NotSupported.
                return new NotSupportedException();
            }
            // Confirmation requires the echoed byte to equal NotProgrammedButton. For example, a
            // reply of 0x03 gives InvalidOperationException here and ActivationFailure in the
            // handler.
            return activation.Value.Data == NotProgrammedButton ? Result.Ok() : new InvalidOperationException();
        }
    }
}
