/*
 * Pairs a device operation status with an optional protocol result. Because the constructor is
 * protected, instances come only from the two factories or a subclass. ValidResult always records
 * Success with the given result, while InvalidResult records the given status with no result.
 * Message maps the status to fixed English text on each read and gives an empty string for any
 * status not listed.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    public class ProtocolSession<TResult>
    {
        public RxOperationStatus OperationStatus { get; }
        public ProtocolResult<TResult> ProtocolResult { get; }

        public string Message => ConvertSessionStatusToMessage();

        protected ProtocolSession(RxOperationStatus operationStatus, ProtocolResult<TResult> protocolResult)
        {
            OperationStatus = operationStatus;
            ProtocolResult = protocolResult;
        }

        /// <summary>
        /// The argument is not checked for null, so this can also yield a Success session with no
        /// result.
        /// </summary>
        public static ProtocolSession<TResult> ValidResult(ProtocolResult<TResult> protocolResult)
        {
            return new ProtocolSession<TResult>(RxOperationStatus.Success, protocolResult);
        }

        public static ProtocolSession<TResult> InvalidResult(RxOperationStatus status)
        {
            // Any status is accepted here, including Success, so a Success session can still lack
            // a result; IsValidDeviceSessionAndProtocol checks for that.
            return new ProtocolSession<TResult>(status, null);
        }

        public override string ToString()
        {
            // Sessions without a result print the literal text null rather than throwing.
            if (ProtocolResult == null)
                return "null";

            return ProtocolResult.ToString();
        }

        #region  Error status to message conversions

        private string ConvertSessionStatusToMessage()
        {
            switch (OperationStatus)
            {
                case RxOperationStatus.Success:
                    return SessionSuccess;
                case RxOperationStatus.ErrorDeviceNotPresented:
                    return SessionErrorDeviceNotPresented;
                case RxOperationStatus.ErrorDeviceNotConnected:
                    return SessionErrorDeviceNotConnected;
                case RxOperationStatus.ErrorPacketLost:
                    return SessionErrorPacketLost;
                case RxOperationStatus.ErrorUserInterrupt:
                    return SessionErrorInterruptedByUser;
                default:
                    return string.Empty;
            }
        }

        private const string SessionSuccess = "No error";
        private const string SessionErrorDeviceNotPresented = "Requested device is not presented";
        private const string SessionErrorDeviceNotConnected = "Requested device is not connected";
        private const string SessionErrorPacketLost = "Sent packet is lost";
        private const string SessionErrorInterruptedByUser = "Request is interrupted by user";

        #endregion
    }
}
