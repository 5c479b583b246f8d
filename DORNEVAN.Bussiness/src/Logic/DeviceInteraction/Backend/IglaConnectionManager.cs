/*
 * Tracks which IglaDevice is in use and keeps one IglaSession per device, keyed by UniqueId, the
 * hash of the device address. SwapDeviceAsync changes the current device and announces the change
 * through the mediator. SessionFromCurrentDevice then returns the cached session for that device,
 * creating it on first use. Sessions outlive swaps: the property setter unlinks the old device
 * from its session, and the session gets a device again when one with the same id becomes current.
 * After Dispose both operations return ObjectDisposedException results.
 */
using DORNEVAN.Bussiness.Api.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Mediator;
using DORNEVAN.Transport;
using IglaLib;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

internal sealed class IglaConnectionManager : IDisposable
{
    private readonly MediatorService mediator;
    private readonly ILogger<IglaSession> sessionLogger;

    public bool IsDisposed { get; private set; }

    /// <summary>
    /// Sessions by device id; this class adds entries and does not remove them, so a device that
    /// returns reuses its earlier session.
    /// </summary>
    private readonly ConcurrentDictionary<int, IglaSession> cachedSessions = new();

    /// <summary>
    /// A shared placeholder announced as the configuration whenever no device is current.
    /// </summary>
    private static readonly Domain.DeviceInteraction.DeviceProperties.StubbedDeviceProperties StubbedDevice = new Domain.DeviceInteraction.DeviceProperties.StubbedDeviceProperties();

    /// <summary>
    /// volatile so that readers on other threads see the latest device without a lock.
    /// </summary>
    private volatile IglaDevice? iglaDevice;
    public IglaDevice? CurrentUsableDevice
    {
        get => iglaDevice;

        // Private: SwapDeviceAsync is the only writer, which keeps the session unlinking and the
        // notifications together.
        private set
        {
            if (CurrentUsableDevice is not null)
            {
                // detach the previous device from its cached session
                if (cachedSessions.TryGetValue(CurrentUsableDevice.UniqueId, out var session))
                    session.Device = null;
            }

            // Exchanges the device atomically; the returned old value is discarded because the
            // unlink step above has already used it.
            _ = Interlocked.Exchange(ref iglaDevice, value);
        }
    }

    public IglaConnectionManager(
        MediatorService mediator,
        ILogger<IglaSession> sessionLogger)
    {
        this.mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
        this.sessionLogger = sessionLogger ?? throw new ArgumentNullException(nameof(sessionLogger));
    }

    public void Dispose()
    {
        // Repeated calls return early; IsDisposed becomes true only after disposal has run.
        if (IsDisposed) return;
        OnDispose(true);
        IsDisposed = true;
    }

    public Result<IglaSession> SessionFromCurrentDevice()
    {
        if (IsDisposed)
            return new ObjectDisposedException(nameof(IglaConnectionManager));

        if(CurrentUsableDevice == null)
            return new InvalidOperationException("Currently usable device is not set");

        var deviceHash = CurrentUsableDevice.UniqueId;
        if (!cachedSessions.TryGetValue(deviceHash, out var session))
        {
            session = new IglaSession(CurrentUsableDevice, sessionLogger);

            // NRF-only devices get the server code of their NRF type as the session's destination
            // override; other devices keep the session default.
            var nrfDevice = CurrentUsableDevice.NRFDeviceType;
            bool nrfDeviceFlag = DeviceTypeRoutine.isNRFOnlyDevice((DEVICE)nrfDevice);
            if (nrfDeviceFlag)
                session.OverrideDestType = nrfDevice.NRFDeviceTypeToServerCode();

            // If a concurrent call cached a session for the same id first, this call fails instead
            // of using that session.
            if (!cachedSessions.TryAdd(deviceHash, session))
                return new InvalidOperationException($"Unable to cache new device session: [{deviceHash}]");
        }

        if (session.Device is null) // hash of the device matched cached session but the actual session was switched out
            session.Device = CurrentUsableDevice; // re-assign device

        return session;
    }

    public async ValueTask<Result> SwapDeviceAsync(IglaDevice? device)
    {
        if (IsDisposed)
            return new ObjectDisposedException(nameof(IglaConnectionManager));

        var hadPreviousDisconnection = false;
        if (CurrentUsableDevice != null)
        {
            // Equals compares addresses and rejects disposed devices, so swapping to the same live
            // device does nothing and publishes nothing.
            if (device != null && device.Equals(CurrentUsableDevice))
                return Result.Ok();

            // publish comm shutdown event
            await mediator.PublishNotificationAsync(new DetachFromDeviceNotification(DetachStatus.Started));
            // The old device is disconnected but kept; the disconnect result is discarded, so the
            // swap goes on either way.
            _ = await CurrentUsableDevice.LowLevelDevice.DisconnectAsync();
            hadPreviousDisconnection = true;
        }

        // put new device configuration
        CurrentUsableDevice = device;

        // Subscribers always receive a configuration, the stub when the device is null. Example:
        // the first swap to A publishes only this; A to B publishes Started, this, then Done; B to
        // null publishes Started, the stub, then Done.
        await mediator.PublishNotificationAsync(new DeviceConfigurationChangeCommand(CurrentUsableDevice ?? StubbedDevice));

        if (hadPreviousDisconnection)
        {
            // inform only if there was disconnection so previously used device was detached
            await mediator.PublishNotificationAsync(new DetachFromDeviceNotification(DetachStatus.Done));
        }

        return Result.Ok();
    }

    /// <summary>
    /// Swapping to null leaves no current device, so SessionFromCurrentDevice fails until a real
    /// device is set.
    /// </summary>
    internal ValueTask<Result> SwapDeviceToSubbedAsync()
        => SwapDeviceAsync(null);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnDispose(bool isDisposing)
    {
        iglaDevice?.Dispose();
    }
}
