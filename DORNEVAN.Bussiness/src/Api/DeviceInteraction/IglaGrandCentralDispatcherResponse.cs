/*
 * Abstract base for dispatcher replies. It holds two independent results: the operation status of
 * the exchange with the device, and the status code of the protocol reply. The extension methods
 * in IglaGrandCentralDispatcherResponseExtensions read these two fields.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;


namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public abstract class IglaGrandCentralDispatcherResponse
    {
        public RxOperationStatus OperationStatus { get; }
        public ProtocolStatusCode StatusCode { get; }

        protected IglaGrandCentralDispatcherResponse(RxOperationStatus operationStatus, ProtocolStatusCode statusCode)
        {
            OperationStatus = operationStatus;
            StatusCode = statusCode;
        }
    }
}
