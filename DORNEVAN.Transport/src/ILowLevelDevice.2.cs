/*
 * Describes one physical-interface device: a signal-quality stream with fixed reference bounds,
 * connect and disconnect, and raw byte writes to its UART. Received data is handed to a stream
 * registered through RegisterDataStream, and Manager links back to its device manager.
 */
using DORNEVAN.Common;
using Author.GlobalConf;
using System.Net.NetworkInformation;

namespace DORNEVAN.Transport;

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

    ValueTask<Result> PushToUARTAsync(ReadOnlyMemory<byte> bytes, bool fastPath, TimeSpan timeout, CancellationToken ct);

    /// <summary>
    /// args is typed as object, so what it must hold depends on the service type passed with it.
    /// </summary>
    ValueTask<Result> RunSpecialService(DeviceServiceType service, object args, CancellationToken ct);
}
