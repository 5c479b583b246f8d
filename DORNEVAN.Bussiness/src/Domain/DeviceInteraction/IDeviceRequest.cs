using System;

namespace DORNEVAN.Bussiness.Domain.DeviceInteraction;

/// <summary>
/// Device request is an implementation of sending any request to any target device using 
/// <see cref="DORNEVAN.Bussiness.Logic.DeviceInteraction.IDevice.ExecuteAsync{TRequest,TResponse}"/>
/// </summary>
public interface IDeviceRequest
{
    /// <summary>
    /// Total timeout for performing operation.
    /// </summary>
    TimeSpan? Timeout { get; }

    /// <summary>
    /// Max budget for retries.
    /// </summary>
    int? MaxRetryCount { get; }

    /// <summary>
    /// Timings used for awaiting operations (i.e. write, read, others).
    /// </summary>
    DeviceTimings DeviceTimings { get; }

    /// <summary>
    /// Extra object provided for debug
    /// </summary>
    object? DebugData { get; }
    /// <summary>
    /// Extra string provided for debug
    /// </summary>
    string? DebugDescription { get; }
}
