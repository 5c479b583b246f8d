/*
 * Abstracts one device on a physical interface. It exposes advertised data, a signal-quality
 * stream with its initial, minimal, maximal and offline values, an address, and connection state.
 * A caller connects, registers data streams for incoming data, and pushes outgoing bytes to the
 * device's UART, choosing HDLC framing per call, within a timeout. The device also exposes the
 * manager that serves it, and it is disposable.
 */
namespace DORNEVAN.Transport;

using System.Net.NetworkInformation;
using Author.GlobalConf;
using Common;

public interface ILowLevelDevice : IDisposable
{
    IObservable<sbyte> QualityOfSignal { get; }
    IAdvertisingDataService AdvertisingData { get; }

    bool HasVariableRateQualityOfSignal { get; }
    bool HasRSSIQualityOfSignal { get; }
    bool HasPseudoPhysicalAddress { get; }

    sbyte InitialQualityOfSignal { get; }
    sbyte MinimalQualityOfSignal { get; }
    sbyte MaximalQualityOfSignal { get; }
    sbyte OfflineQualityOfSignal { get; }

    PHY_IFACE DeviceType { get; }
    PhysicalAddress Address { get; }

    bool IsConnected { get; }
    bool RequiresByteStuffing { get; }

    ILowLevelDeviceManager Manager { get; }
    
    ValueTask<Result> ConnectAsync(CancellationToken ct = default);
    ValueTask<Result> DisconnectAsync();

    void RegisterDataStream(IDataStream dataStream);
    void UnregisterDataStream(IDataStream dataStream);

    ValueTask<Result> PushToUARTAsync(DeviceData bytes, bool hdlcProtocolRequired, TimeSpan timeout, CancellationToken ct);
}
