/*
 * Wraps a low-level device link as an IglaDevice. Create builds the response queue and reply
 * filters, picks a byte-stuffed or plain UART data stream and registers it with the link. The
 * constructor copies the link's type and address into the inherited properties and follows its
 * signal quality to keep the offline flag and signal level current. SendPreparedCommandAsync
 * checks state, clears leftover stream and reply state, decides from the NRF version whether HDLC
 * framing applies, and pushes the bytes; callers then await replies on Responses. Equals,
 * GetHashCode and UniqueId all rest on the link address.
 */
using DORNEVAN.Bussiness.Domain.DeviceInteraction;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.DeviceProperties;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Commands;
using DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend.Decoding;
using DORNEVAN.Common;
using DORNEVAN.Transport;
using IglaLib;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace DORNEVAN.Bussiness.Logic.DeviceInteraction.Backend;

// proxy only. should be used to wrap and verify wherever necessary
internal sealed class IglaDevice : StubbedDeviceProperties
{
    /// <summary>
    /// Holds the signal-quality subscription so that OnDisposing can release it.
    /// </summary>
    private readonly CompositeDisposable disposables = new();

    private readonly ILowLevelDevice device;
    private readonly ICommandResponseQueue responses;
    private readonly IDataStream dataStream;

    public ILowLevelDevice LowLevelDevice => device;
    public ICommandResponseQueue Responses => responses; // since the property is exposed accessible only wrt to proper synchronization mechanism, the property doesn't require any sync in this disposable class

    /// <summary>
    /// Reports false instead of throwing when there is no link.
    /// </summary>
    public bool Connected => LowLevelDevice?.IsConnected ?? false;

    /// <summary>
    /// Matches GetHashCode for a live link and is the key of the connection manager's session
    /// cache.
    /// </summary>
    public int UniqueId => LowLevelDevice?.Address.GetHashCode() ?? 0;

    private IglaDevice(
        ILowLevelDevice device,
        ICommandResponseQueue responses,
        IDataStream dataStream)
    {
        this.device = device ?? throw new ArgumentNullException(nameof(device));
        this.responses = responses ?? throw new ArgumentNullException(nameof(responses));
        this.dataStream = dataStream ?? throw new ArgumentNullException(nameof(dataStream));

        Interface = LowLevelDevice.DeviceType;
        DeviceAddress = device.Address;

        // A reading equal to the link's OfflineQualityOfSignal marks the device offline, and any
        // other reading clears that flag; the level is stored either way.
        device.QualityOfSignal.Subscribe(dBm =>
        {
            UpdateDeviceOffline(dBm == LowLevelDevice.OfflineQualityOfSignal);
            UpdateQualityOfSignal(dBm);
        }).DisposeWith(disposables);
    }

    public static IglaDevice Create(ILowLevelDevice device, ILoggerFactory loggerFactory)
    {
        ArgumentNullException.ThrowIfNull(loggerFactory);

        // create internal dependencies
        var queue = new AsyncCommandQueue();
        var logger = loggerFactory.CreateLogger<IglaDevice>();

        // The same AsyncCommandQueue instance is given to CommandReplyFilter and exposed as
        // Responses.
        IReplyFilter[] filters = [new CommandReplyFilter(queue), new AsyncEventReplyFilter()];

        // Links that need byte stuffing get the stuffed stream, and all others get the default
        // one.
        IDataStream dataStream = device.RequiresByteStuffing ? new UARTStuffedDataStream(filters, logger) : new UARTDefaultDataStream(filters, logger);
        device.RegisterDataStream(dataStream);

        return new IglaDevice(device, responses: queue, dataStream: dataStream);
    }

    protected override void OnDisposing(bool disposing)
    {
        // dispose only if intent was explicit
        if (!disposing) return;

        // Runs only on explicit disposal: the stream is unregistered from the link before it is
        // disposed, then the link and the subscription are disposed.
        device.UnregisterDataStream(dataStream);
        if (dataStream is IDisposable disposable) disposable.Dispose();
        LowLevelDevice.Dispose();
        disposables.Dispose();
        base.OnDisposing(disposing);
    }

    /// <summary>
    /// Only the argument's disposal is checked. The object overload calls other.Equals(this), so
    /// there the instance it is called on must be live instead.
    /// </summary>
    public bool Equals([NotNullWhen(true)] IglaDevice? other)
        => other is not null && !other.IsDisposed && Equals(LowLevelDevice.Address, other.LowLevelDevice.Address);

    public override bool Equals([NotNullWhen(true)] object? obj) => obj is IglaDevice other && other.Equals(this);

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override int GetHashCode() => LowLevelDevice.Address.GetHashCode();

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public override string ToString() => LowLevelDevice.ToString()!;

    public ValueTask<Result> SendPreparedCommandAsync(DeviceData operation, TimeSpan timeout, CancellationToken cancellationToken)
    {
        // Runs before each push; resetting Responses keeps a reply left from an earlier command
        // from being read as the reply to this one.
        void CleanupAll()
        {
            if(dataStream is IStuffedDataStream hdlcEraseable) // if filling is unfinished we have to erase previous filling; HDLC mode
                hdlcEraseable.Clear();

            // clear responses from ached device responses
            Responses.Reset();
        }

        // Guards return failed results synchronously, checked in this order: disposed, not
        // connected, empty command, cancelled.
        if (IsDisposed)
            return Result.ObjectDisposed(nameof(IglaDevice));

        if (!LowLevelDevice.IsConnected)
            return Result.InvalidOperation("Device is not connected");

        if (operation.IsEmpty)
            return Result.InvalidOperation("Input command is empty");

        if (cancellationToken.IsCancellationRequested)
            return Result.Cancelled(cancellationToken);

        var nrfIsDeviceOnly = NRFDeviceType.IsDeviceNRFOnly();
        var nrfVersion = NRFVersionProperty.Value;

        // HDLC framing needs NRF version 1.0 or later on NRF-only devices and 8.0 or later on all
        // others; for example, version 7.5 enables it on an NRF-only device but not on any other.
        var isHDLCModeSupported = nrfIsDeviceOnly ? nrfVersion >= (1, 0) : nrfVersion >= (8, 0);

        // Clearing happens after the guards, so a rejected call leaves the earlier stream and
        // reply state untouched.
        CleanupAll();

        return LowLevelDevice.PushToUARTAsync(operation, hdlcProtocolRequired: isHDLCModeSupported, timeout, cancellationToken);
    }
}
