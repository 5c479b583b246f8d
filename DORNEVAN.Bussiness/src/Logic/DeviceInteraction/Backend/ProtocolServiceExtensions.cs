/*
 * Adds null-checked status tests to ProtocolSession, each throwing ArgumentNullException on a null
 * session. Each test compares OperationStatus with one RxOperationStatus value, except
 * IsValidDeviceSessionAndProtocol, which builds on the Success test.
 */
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using System;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend
{
    public static class ProtocolServiceExtensions
    {
        public static bool IsValidDeviceSession<TResult>(this ProtocolSession<TResult> self)
        {
            if (self == null) throw new ArgumentNullException(nameof(self));

            return self.OperationStatus == RxOperationStatus.Success;
        }

        /// <summary>
        /// A session passes only when its status is Success, its ProtocolResult is not null, and
        /// that result does not report itself invalid. A session from InvalidResult therefore
        /// always fails, even when it was created with Success.
        /// </summary>
        public static bool IsValidDeviceSessionAndProtocol<TResult>(this ProtocolSession<TResult> self)
        {
            if (self == null) throw new ArgumentNullException(nameof(self));

            if (!IsValidDeviceSession(self))
                return false;

            if (self.ProtocolResult == null)
                return false;

            var invalidResult = self.ProtocolResult.IsInvalidResult();
            if (invalidResult)
                return false;

            return true;
        }

        public static bool IsPackedLostStatus<TResult>(this ProtocolSession<TResult> self)
        {
            if (self == null) throw new ArgumentNullException(nameof(self));

            return self.OperationStatus == RxOperationStatus.ErrorPacketLost;
        }

        public static bool IsInterruptedByUserStatus<TResult>(this ProtocolSession<TResult> self)
        {
            if (self == null) throw new ArgumentNullException(nameof(self));

            return self.OperationStatus == RxOperationStatus.ErrorUserInterrupt;
        }
    }
}
