/*
 * Wraps one BGLib instance and its module manager as a single connection object. Each BGLib event
 * or response it uses is exposed as a shared observable, and the manager's module status changes
 * are turned into a DeviceManagerStatus stream. Every stream is built in the constructor but stays
 * idle, so no BGLib handler is attached until something subscribes. Status flows from the
 * manager's ModuleStatus event through ModuleManager_ModuleStatus and ChangeManagedStatus into a
 * behavior subject, and IsOpened, ConnectionEstablished and ConnectionLost are all derived from
 * that subject. Commands go out through the manager with a fixed timeout, and Dispose detaches
 * from the manager and disposes it.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Bluegiga.BLE.Events.ATTClient;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.GAP;
using DORNEVAN.Common;
using DORNEVAN.Common.Threading;
using DORNEVAN.Common.Async;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal class BluegigaModuleConnection : IDisposable
{
    public global::Bluegiga.BGLib NativeBGLib { get => bglib; }

    /// <summary>
    /// Like the other BGLib-backed streams here, this one is shared: all subscribers use a single
    /// handler on the BGLib event, so each event reaches every current subscriber once.
    /// </summary>
    public IObservable<StatusEventArgs> DeviceConnected
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => deviceConnected;
    }
    public IObservable<ScanResponseEventArgs> DeviceDiscovered
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => deviceDiscovered;
    }

    public IObservable<AttributeValueEventArgs> ClientAttributeValue
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => clientAttributeValue;
    }
    public IObservable<ProcedureCompletedEventArgs> ClientProcedureCompleted
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => clientProcedureCompleted;
    }
    public IObservable<DisconnectedEventArgs> DeviceDisconnected
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => deviceDisconnected;
    }
    public IObservable<GroupFoundEventArgs> GroupFound
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => groupFound;
    }
    public IObservable<FindInformationFoundEventArgs> InformationFound
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => informationFound;
    }

    /// <summary>
    /// Unlike the connection and ATT client streams, DiscoveryStart and DiscoveryEnd carry BGLib
    /// responses to the GAP discover and end-procedure commands rather than events.
    /// </summary>
    public IObservable<DiscoverEventArgs> DiscoveryStart
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => discoveryStart;
    }
    public IObservable<EndProcedureEventArgs> DiscoveryEnd
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => discoveryEnd;
    }

    /// <summary>
    /// Backed by a behavior subject, so a new subscriber first receives the current status, which
    /// stays Found until the manager reports something else.
    /// </summary>
    public IObservable<DeviceManagerStatus> ManagedStatus
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => managedStatusSubject;
    }

    /// <summary>
    /// True only for Ready; Found, NotPresent and Lost all map to false.
    /// </summary>
    public IObservable<bool> IsOpened
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => isOpened;
    }

    /// <summary>
    /// The source replays its current value, so subscribing while the status is already Ready
    /// yields one Unit at once.
    /// </summary>
    public IObservable<Unit> ConnectionEstablished
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => connectionEstablished;
    }
    public IObservable<Unit> ConnectionLost
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => connectionLost;
    }

    public bool IsDisposed
    {
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        get => isDisposed;
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private set => isDisposed = value;
    }

    /// <summary>
    /// Written only by the side effect in the IsOpened pipeline, so it follows the status only
    /// while IsOpened has at least one subscriber.
    /// </summary>
    private readonly SafeFlag isOpenedFlag = new SafeFlag(false);
    private readonly CompositeDisposable mainDisposable = new CompositeDisposable();
    /// <summary>
    /// Starts at Found; ChangeManagedStatus publishes a value only when it differs from the current
    /// one, so two consecutive values are never equal.
    /// </summary>
    private readonly BehaviorSubject<DeviceManagerStatus> managedStatusSubject = new BehaviorSubject<DeviceManagerStatus>(DeviceManagerStatus.Found);

    private readonly global::Bluegiga.BGLib bglib;
    private readonly BluegigaModuleManager moduleManager;
    private readonly ILogger logger;
    private readonly IObservable<StatusEventArgs> deviceConnected;
    private readonly IObservable<ScanResponseEventArgs> deviceDiscovered;
    private readonly IObservable<AttributeValueEventArgs> clientAttributeValue;
    private readonly IObservable<ProcedureCompletedEventArgs> clientProcedureCompleted;
    private readonly IObservable<DisconnectedEventArgs> deviceDisconnected;
    private readonly IObservable<GroupFoundEventArgs> groupFound;
    private readonly IObservable<FindInformationFoundEventArgs> informationFound;
    private readonly IObservable<DiscoverEventArgs> discoveryStart;
    private readonly IObservable<EndProcedureEventArgs> discoveryEnd;
    private readonly IObservable<bool> isOpened;
    private readonly IObservable<Unit> connectionEstablished;
    private readonly IObservable<Unit> connectionLost;
    private bool isDisposed;

    public BluegigaModuleConnection(global::Bluegiga.BGLib bglib, BluegigaModuleManager moduleManager, ILoggerFactory? loggerFactory)
    {
        this.bglib = bglib;
        this.moduleManager = moduleManager;
        // When loggerFactory is null, logger is left null; the ! operator only silences the
        // nullable warning and adds no check.
        this.logger = loggerFactory?.CreateLogger("BluegigaModuleConnection")!;

        // Every BGLib stream follows one pattern: Observable.Create attaches a handler on
        // subscription, and the returned disposable completes the observer and detaches the
        // handler. Publish().RefCount() lets the first subscriber attach the handler and the last
        // one to leave detach it, so a subscriber arriving after that attaches a fresh handler.
        deviceConnected = Observable.Create<StatusEventArgs>(obs =>
        {
            void handler(object? o, StatusEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventConnectionStatus += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventConnectionStatus -= handler;
            });
        }).Publish().RefCount();

        deviceDiscovered = Observable.Create<ScanResponseEventArgs>(obs =>
        {
            void handler(object? o, ScanResponseEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventGAPScanResponse += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventGAPScanResponse -= handler;
            });
        }).Publish().RefCount();

        clientAttributeValue = Observable.Create<AttributeValueEventArgs>(obs =>
        {
            void handler(object? o, AttributeValueEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventATTClientAttributeValue += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventATTClientAttributeValue -= handler;
            });
        }).Publish().RefCount();

        clientProcedureCompleted = Observable.Create<ProcedureCompletedEventArgs>(obs =>
        {
            void handler(object? o, ProcedureCompletedEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventATTClientProcedureCompleted += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventATTClientProcedureCompleted -= handler;
            });
        }).Publish().RefCount();

        deviceDisconnected = Observable.Create<DisconnectedEventArgs>(obs =>
        {
            void handler(object? o, DisconnectedEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventConnectionDisconnected += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventConnectionDisconnected -= handler;
            });
        }).Publish().RefCount();

        groupFound = Observable.Create<GroupFoundEventArgs>(obs =>
        {
            void handler(object? o, GroupFoundEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventATTClientGroupFound += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventATTClientGroupFound -= handler;
            });
        }).Publish().RefCount();

        informationFound = Observable.Create<FindInformationFoundEventArgs>(obs =>
        {
            void handler(object? o, FindInformationFoundEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEEventATTClientFindInformationFound += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEEventATTClientFindInformationFound -= handler;
            });
        }).Publish().RefCount();

        discoveryStart = Observable.Create<DiscoverEventArgs>(obs =>
        {
            void handler(object? o, DiscoverEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEResponseGAPDiscover += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEResponseGAPDiscover -= handler;
            });
        }).Publish().RefCount();

        discoveryEnd = Observable.Create<EndProcedureEventArgs>(obs =>
        {
            void handler(object? o, EndProcedureEventArgs ev)
            {
                obs.OnNext(ev);
            }
            bglib.BLEResponseGAPEndProcedure += handler;
            return Disposable.Create(() =>
            {
                obs.OnCompleted();
                bglib.BLEResponseGAPEndProcedure -= handler;
            });
        }).Publish().RefCount();

        // The Do side effect runs once per emission for each subscription, so with two subscribers
        // the flag is written twice per status change, both times with the same value.
        isOpened = Observable.Do(ManagedStatus.Select(e => e == DeviceManagerStatus.Ready), e =>
        {
            isOpenedFlag.Value = e;
        });

        // Only transitions into Ready or Lost produce a Unit. Because ChangeManagedStatus drops
        // repeats, the statuses Ready, Ready give one signal, while Ready, Lost, Ready give two.
        connectionEstablished = ManagedStatus.Where(e => e == DeviceManagerStatus.Ready).Select(e => Unit.Default);
        // This stream emits when the module's port is lost.
        connectionLost = ManagedStatus.Where(e => e == DeviceManagerStatus.Lost).Select(e => Unit.Default);

        // This handler is removed again in OnDisposing, before the manager itself is disposed.
        this.moduleManager.ModuleStatus += ModuleManager_ModuleStatus;
    }

    /// <summary>
    /// A second call returns at once. IsDisposed is set only after OnDisposing finishes, so if
    /// OnDisposing throws, the object stays marked not disposed and a later call runs the teardown
    /// again.
    /// </summary>
    public void Dispose()
    {
        if (IsDisposed) return;
        OnDisposing(disposing: true);
        IsDisposed = true;
        GC.SuppressFinalize(this);
    }

    #region Sync and Async APIs.

    public ValueTask<Result> SendCommandAsync(ReadOnlyMemory<byte> command, CancellationToken cancellationToken)
    {
        // Every command gets the same 2500 ms timeout. The caller's token is passed through
        // unchanged, and the Result comes straight from the manager.
        return moduleManager.PostAsync(command, TimeSpan.FromMilliseconds(2500), cancellationToken);
    }

    /// <summary>
    /// Compares against the subject's current value and publishes only on a change. For example,
    /// with Ready current, an incoming Ready emits nothing and an incoming Lost emits Lost.
    /// </summary>
    private void ChangeManagedStatus(DeviceManagerStatus status)
    {
        var oldStatus = managedStatusSubject.Value;
        if (status != oldStatus)
        {
            managedStatusSubject.OnNext(status);
        }
    }

    #endregion

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private void OnDisposing(bool disposing)
    {
        // Unhooks from the manager before disposing it, so status events raised during the
        // manager's teardown are no longer routed into this object's status subject. The
        // connection disposes the manager passed to its constructor, so the caller must not keep
        // using that manager afterwards.
        mainDisposable.Dispose();
        moduleManager.ModuleStatus -= ModuleManager_ModuleStatus;
        moduleManager.DisposeAsync();
    }

    private void ModuleManager_ModuleStatus(object? sender, BluegigaModuleStatusEventArgs e)
    {
        // Maps each module status to the DeviceManagerStatus of the same name; any other value
        // falls through the switch and leaves the current status unchanged.
        switch (e.Status)
        {
            case BluegigaModuleStatus.NotPresent: ChangeManagedStatus(DeviceManagerStatus.NotPresent); break;
            case BluegigaModuleStatus.Found: ChangeManagedStatus(DeviceManagerStatus.Found); break;
            case BluegigaModuleStatus.Ready: ChangeManagedStatus(DeviceManagerStatus.Ready); break;
            case BluegigaModuleStatus.Lost: ChangeManagedStatus(DeviceManagerStatus.Lost); break;
        }
    }
}
