/*
 * Wraps the outcome of one receive operation: a status plus the raw reply bytes. The two static
 * factories are the only way to build one outside subclasses. ValidResult keeps the bytes with
 * Success, and InvalidResult keeps an error status with null bytes.
 */
namespace DORNEVAN.Bussiness.Domain.DeviceInteraction
{
    public class RxOperation
    {
        public RxOperationStatus OperationStatus { get; }
        public byte[] Bytes { get; }
        public string Message => ConvertSessionStatusToMessage();

        protected RxOperation(RxOperationStatus sessionStatus, byte[] bytes)
        {
            OperationStatus = sessionStatus;
            // The array reference is stored as is. Callers must not change the array afterwards if
            // they want Bytes to stay the same.
            Bytes = bytes;
        }

        static public RxOperation ValidResult(byte[] protocolResult)
        {
            return new RxOperation(RxOperationStatus.Success, protocolResult);
        }

        /// <summary>
        /// Bytes is null on this path, so check IsValidOperation before reading Bytes.
        /// </summary>
        static public RxOperation InvalidResult(RxOperationStatus status)
        {
            return new RxOperation(status, null);
        }

        public bool IsInvalidOperation()
        {
            return !IsValidOperation();
        }

        public bool IsValidOperation()
        {
            return OperationStatus == RxOperationStatus.Success;
        }

        /// <summary>
        /// Rebuilt on every read of Message. Any status not listed here, such as an integer cast to
        /// the enum, gives an empty string.
        /// </summary>
        private string ConvertSessionStatusToMessage()
        {
            switch (OperationStatus)
            {
                case RxOperationStatus.Success: return "No error";
                case RxOperationStatus.ErrorDeviceNotPresented: return "Requested device is not presented";
                case RxOperationStatus.ErrorDeviceNotConnected: return "Requested device is not connected";
                case RxOperationStatus.ErrorPacketLost: return "Sent packet is lost";
                case RxOperationStatus.ErrorUserInterrupt: return "Request is interrupted by user";
                default: return string.Empty;
            }
        }
    }
}
