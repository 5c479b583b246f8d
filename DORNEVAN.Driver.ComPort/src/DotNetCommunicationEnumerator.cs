/*
 * Keeps a list of the serial ports PortsEnumerator finds for one vendor and product id, and raises
 * DeviceAppeared and DeviceDisappeared as ports come and go. The constructor starts a background
 * loop that scans, compares the result with the list, raises the events and updates the list under
 * gate, then sleeps until the external notifier reports a change. PullAll hands out a copy of the
 * list under the same lock. Dispose cancels the token, which ends the loop at its wait.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Common.Threading;

namespace DORNEVAN.Driver.ComPort
{
    /// <inheritdoc />
    public sealed class DotNetCommunicationEnumerator : ICommunicationEnumerator, IDisposable
    {
        private readonly ushort pid;
        private readonly ushort vid;
        private readonly IExternalSerialPortChangedNotifier externalSerialPortChangedNotifier;
        /// <summary>
        /// Signalled by the notifier callback to wake the loop for a rescan.
        /// </summary>
        private readonly ManualResetEventSlim manualResetEventSlim;
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly Dictionary<string, Guid> knownCommunications;
        /// <summary>
        /// Ports reported so far; only the loop's notify helpers change it, always under gate.
        /// </summary>
        private readonly List<SerialPortInfo> communications;
        private readonly object gate = new ();
        /// <summary>
        /// The background scanning loop started by the constructor.
        /// </summary>
        private readonly Task enumeratorTask;
        private readonly SafeFlag isListening;
        private readonly SafeFlag isDisposed;

        private volatile int referencesCount = 0;
        
        /// <inheritdoc />
        public event AsyncTypedSenderEventHandler<ICommunicationEnumerator, SerialPortInfo>? DeviceAppeared;
        
        /// <inheritdoc />
        public event AsyncTypedSenderEventHandler<ICommunicationEnumerator, SerialPortInfo>? DeviceDisappeared;

        /// <summary>
        ///     Creates a new instance for specified values for <see cref="vid"/> and <see cref="pid"/>
        /// </summary>
        /// <param name="pid">pid value</param>
        /// <param name="vid">vid value</param>
        /// <param name="externalSerialPortChangedNotifier">External serial port status notifier</param>
        public DotNetCommunicationEnumerator(ushort pid, ushort vid, IExternalSerialPortChangedNotifier externalSerialPortChangedNotifier)
        {
            this.pid = pid;
            this.vid = vid;
            this.externalSerialPortChangedNotifier = externalSerialPortChangedNotifier ?? throw new ArgumentNullException(nameof(externalSerialPortChangedNotifier));;
            manualResetEventSlim = new ManualResetEventSlim();
            cancellationTokenSource = new CancellationTokenSource();
            knownCommunications = new Dictionary<string, Guid>();
            communications = new List<SerialPortInfo>();
            isListening = new (false);
            isDisposed = new(false);
            // The first pass runs at once, so ports present now are reported without a notifier
            // signal.
            enumeratorTask = TaskEx.Run(
                TaskEx.DefaultFactory,
                () => EnumerateTask(cancellationTokenSource.Token));

            externalSerialPortChangedNotifier.NotifyStatusChanged += OnNotifyStatusChanged;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // A second Dispose returns early.
            if(isDisposed)
                return;
            
            if (!cancellationTokenSource.IsCancellationRequested)
                cancellationTokenSource.Cancel();
            
            cancellationTokenSource.Dispose();
            
            isDisposed.Set();
            GC.SuppressFinalize(this);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public IEnumerable<SerialPortInfo> PullAll()
        {
            lock (gate)
            {
                // Copied under the lock so callers can enumerate the result while the loop changes
                // the list.
                return communications.Select(e => e).ToArray();
            }
        }

        /// <summary>
        ///     Process cycled Task
        /// </summary>
        /// <param name="ct">cancellation token</param>
        private void EnumerateTask(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                // The snapshot is taken outside gate, which is enough because in this class only
                // this loop changes the list.
                var currentDevices = GetCurrentDevices();
                // This local hides the communications field and holds the fresh scan; vid is
                // passed before pid, the reverse of the constructor's order.
                var communications = PortsEnumerator.GetAllSerialPorts(vid, pid);
                
                // Empty list, as on the first pass: every port found is new, so no comparison is
                // needed.
                if (!currentDevices.Any())
                {
                    lock (gate)
                    {
                        NotifyNewDevices(communications, ct);
                    }
                }
                else
                {
                    // Except uses SerialPortInfo's equality: a list of {A, B} and a scan of {B, C}
                    // give added {C} and removed {A}.
                    var added = communications.Except(currentDevices).ToArray();
                    var removed = currentDevices.Except(communications).ToArray();
                    lock (gate)
                    {
                        NotifyNewDevices(added, ct);
                        NotifyRemovedDevices(removed, ct);
                    }
                }
                
                try
                {
                    // Sleeps until OnNotifyStatusChanged sets the event, and Reset rearms it for
                    // the next pass. A cancelled token makes Wait throw, which ends the loop.
                    manualResetEventSlim.Wait(ct);
                    manualResetEventSlim.Reset();
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }
        
        /// <summary>
        ///     Wakes the enumerator to rescan the devices
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void OnNotifyStatusChanged(IExternalSerialPortChangedNotifier notifier)
        {
            // Only signals; the rescan happens on the loop's thread.
            manualResetEventSlim.Set();
        }

        /// <summary>
        ///     Get all current devices
        /// </summary>
        /// <returns>snapshot of the known devices</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private IEnumerable<SerialPortInfo> GetCurrentDevices()
        {
            lock (gate)
            {
                return communications
                    .Select(e => e)
                    .ToArray();
            }
        }

        /// <summary>
        ///     Notify new devices
        /// </summary>
        /// <param name="newDevices">new devices</param>
        /// <param name="cancellationToken">cancellation token</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void NotifyNewDevices(IEnumerable<SerialPortInfo> newDevices, CancellationToken cancellationToken)
        {
            // If the token is cancelled partway through the batch, the method returns before
            // AddRange, so none of the batch is stored.
            if (cancellationToken.IsCancellationRequested)
                return;
            
            if (newDevices.Any())
            {
                foreach (var serialPortInfo in newDevices)
                {
                    if (cancellationToken.IsCancellationRequested)
                        return;
                    
                    // Handlers are raised while gate is held and before the batch is added to the
                    // list.
                    DeviceAppeared?.InvokeAsync(this, serialPortInfo);
                }

                communications.AddRange(newDevices);
            }
        }

        /// <summary>
        ///     Notify removed devices
        /// </summary>
        /// <param name="removedDevices">removed devices</param>
        /// <param name="cancellationToken">cancellation token</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private void NotifyRemovedDevices(IEnumerable<SerialPortInfo> removedDevices, CancellationToken cancellationToken)
        {
            if (removedDevices.Any())
            {
                foreach (var serialPortInfo in removedDevices)
                {
                    // Each port leaves the list before DeviceDisappeared is raised for it; the
                    // token is not consulted here.
                    communications.Remove(serialPortInfo);
                    DeviceDisappeared?.InvokeAsync(this, serialPortInfo);
                }
            }
        }
    }
}
