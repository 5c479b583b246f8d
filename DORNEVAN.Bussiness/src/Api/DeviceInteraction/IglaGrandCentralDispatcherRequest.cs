/*
 * Abstract base for queries sent through the mediator to the grand central dispatcher. Each
 * carries the device timings for the exchange. The generic constraint means every such query
 * resolves to a subclass of IglaGrandCentralDispatcherResponse.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Mediator;

using System;

using Author.GlobalConf;

namespace DORNEVAN.Bussiness.Api.DeviceInteraction
{
    public abstract class IglaGrandCentralDispatcherRequest<TResponse> : IQuery<TResponse> where TResponse : IglaGrandCentralDispatcherResponse
    {
        public DeviceTimings Timings { get; }

        protected IglaGrandCentralDispatcherRequest(DeviceTimings deviceTimings)
        {
            // A null timings object is rejected here, so Timings is never null on a built request.
            Timings = deviceTimings ?? throw new ArgumentNullException(nameof(deviceTimings));
        }
    }
}
