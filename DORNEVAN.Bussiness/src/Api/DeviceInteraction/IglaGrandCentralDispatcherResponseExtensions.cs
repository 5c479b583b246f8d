/*
 * Predicates over a dispatcher response. Each one compares either OperationStatus
 * (RxOperationStatus) or StatusCode (ProtocolStatusCode) with a single value.
 * IsValidDeviceSessionAndProtocol combines the session check and the result check.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;

using System;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public static class IglaGrandCentralDispatcherResponseExtensions
    {
        public static bool IsValidDeviceSession(this IglaGrandCentralDispatcherResponse self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            return self.OperationStatus == RxOperationStatus.Success;
        }

        /// <summary>
        /// Checks OperationStatus first and returns false before reading StatusCode. A Success
        /// status code therefore does not help when the device operation failed. On null it throws
        /// ArgumentNullException before either check runs.
        /// </summary>
        public static bool IsValidDeviceSessionAndProtocol(this IglaGrandCentralDispatcherResponse self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            if (!IsValidDeviceSession(self))
                return false;

            if (!IsValidResult(self))
                return false;

            return true;
        }

        public static bool IsValidResult(this IglaGrandCentralDispatcherResponse self)
        {
            // Unlike the session checks, this null check throws NullReferenceException.
            // IsInvalidResult, which calls this method, throws the same exception on null.
            if (self == null)
                throw new NullReferenceException();

            return self.StatusCode == ProtocolStatusCode.Success;
        }

        public static bool IsInvalidResult(this IglaGrandCentralDispatcherResponse self)
        {
            return !IsValidResult(self);
        }

        /// <summary>
        /// True only when StatusCode is ErrorEmptyInput. Every other failing status code gives
        /// false here.
        /// </summary>
        public static bool IsNotSupported(this IglaGrandCentralDispatcherResponse self)
        {
            if (self == null)
                throw new NullReferenceException();

            return self.StatusCode == ProtocolStatusCode.ErrorEmptyInput;
        }

        /// <summary>
        /// The name says Packed, but the method tests OperationStatus against ErrorPacketLost.
        /// </summary>
        public static bool IsPackedLostStatus(this IglaGrandCentralDispatcherResponse self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            return self.OperationStatus == RxOperationStatus.ErrorPacketLost;
        }

        public static bool IsInterruptedByUserStatus(this IglaGrandCentralDispatcherResponse self)
        {
            if (self == null)
                throw new ArgumentNullException(nameof(self));

            return self.OperationStatus == RxOperationStatus.ErrorUserInterrupt;
        }
    }
}
