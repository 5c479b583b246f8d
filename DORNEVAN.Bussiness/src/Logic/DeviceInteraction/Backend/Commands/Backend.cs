/*
 * Contracts for protocol commands that each run one device request. They differ by whether they
 * take extra parameters, report progress through a DeviceRequestProgress callback, or return a
 * typed response inside Result. The 'allows ref struct' clauses let request and parameter types be
 * ref structs, such as span-holding types, without boxing. The progress variants require TRequest
 * to be an IDeviceRequestWithProgress of the same TProgress that the callback receives.
 */
using System.Threading;
using System.Threading.Tasks;

using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Decoding;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Protocol;
using DORNEVAN.Common;
using DORNEVAN.Transport;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands;

/// <summary>
/// Reports success or failure only, with no response value.
/// </summary>
interface IProtocolCommand<TRequest> where TRequest : IDeviceRequest, allows ref struct
{
    ValueTask<Result> ExecuteAsync(TRequest request, CancellationToken ct);
}

interface IProtocolCommand<TRequest, TResponse>
    where TRequest : IDeviceRequest, allows ref struct
{
    ValueTask<Result<TResponse>> ExecuteAsync(TRequest request, CancellationToken ct);
}

/// <summary>
/// Returns a typed response while reporting progress, without extra parameters.
/// </summary>
interface IProtocolCommand<TRequest, TProgress, TResponse>
    where TRequest : IDeviceRequestWithProgress<TProgress>, allows ref struct
    where TProgress : IDeviceProgress
{
    ValueTask<Result<TResponse>> ExecuteAsync(TRequest request, DeviceRequestProgress<TProgress> progress, CancellationToken ct);
}

/// <summary>
/// TParameters carries call-specific input beside the request.
/// </summary>
interface IProtocolCommandWithParameters<TRequest, TParameters>
    where TRequest : IDeviceRequest, allows ref struct
    where TParameters : allows ref struct
{
    ValueTask<Result> ExecuteAsync(TRequest request, TParameters parameters, CancellationToken cancellationToken);
}

interface IProtocolCommandWithParameters<TRequest, TParameters, TResponse>
    where TRequest : IDeviceRequest, allows ref struct
    where TParameters : allows ref struct
{
    ValueTask<Result<TResponse>> ExecuteAsync(TRequest request, TParameters parameters, CancellationToken cancellationToken);
}

/// <summary>
/// Reports progress but returns no response value; the callback's type fixes TProgress.
/// </summary>
interface IProtocolCommandWithProgress<TRequest, TProgress>
    where TRequest : IDeviceRequestWithProgress<TProgress>, allows ref struct
    where TProgress : IDeviceProgress
{
    ValueTask<Result> ExecuteAsync(TRequest request, DeviceRequestProgress<TProgress> progress, CancellationToken cancellationToken);
}

interface IProtocolCommandWithProgressAndParameters<TRequest, TParameters, TProgress>
    where TRequest : IDeviceRequestWithProgress<TProgress>, allows ref struct
    where TParameters : allows ref struct
    where TProgress : IDeviceProgress
{
    ValueTask<Result> ExecuteAsync(TRequest request, TParameters parameters, DeviceRequestProgress<TProgress> progress, CancellationToken cancellationToken);
}

/// <summary>
/// The only variant here that requires TResponse to be an IDeviceResponse; the others leave it
/// unconstrained.
/// </summary>
interface IProtocolCommandWithProgressAndParameters<TRequest, TParameters, TProgress, TResponse>
    where TRequest : IDeviceRequestWithProgress<TProgress>, allows ref struct
    where TParameters : allows ref struct
    where TProgress : IDeviceProgress
    where TResponse : IDeviceResponse
{
    ValueTask<Result<TResponse>> ExecuteAsync(TRequest request, TParameters parameters, DeviceRequestProgress<TProgress> progress, CancellationToken cancellationToken);
}
