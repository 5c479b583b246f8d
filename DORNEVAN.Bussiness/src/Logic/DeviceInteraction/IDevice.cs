/*
 * Device contract: each device has a Guid id, is disposed asynchronously, and executes a request
 * into a typed response wrapped in Result. It can optionally report progress through a
 * DeviceRequestProgress callback of the request's progress type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction;

/// <summary>
/// Predicate that judges a reply from its raw bytes.
/// </summary>
delegate bool CommandResponseFilter(ReadOnlySpan<byte> bytes);

public delegate void DeviceRequestProgress<TProgress>(TProgress parameters) where TProgress : IDeviceProgress;

public interface IDevice : IAsyncDisposable
{
    Guid Id { get; }

    ValueTask<Result<TResponse>> ExecuteAsync<TRequest, TResponse>(TRequest request, CancellationToken ct)
        where TRequest : IDeviceRequest
        where TResponse : IDeviceResponse;

    ValueTask<Result<TResponse>> ExecuteAsync<TRequest, TProgress, TResponse>(
        TRequest request, DeviceRequestProgress<TProgress> progress, CancellationToken ct)
        where TRequest : IDeviceRequestWithProgress<TProgress>
        where TProgress : IDeviceProgress
        where TResponse : IDeviceResponse;
}
