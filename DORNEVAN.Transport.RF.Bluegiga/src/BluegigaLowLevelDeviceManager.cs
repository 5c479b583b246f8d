/*
 * Runs BLE device discovery over a Bluegiga module connection. It starts and stops the module's
 * scan procedure, turns scan events into device objects, and offers one-off lookups by address or
 * by advertising name. A start goes through WaitForConnectionReady, then SetScanParametersAsync,
 * then BeginScanningAsync. Each command step attaches a handler to a BGLib response event, sends
 * the command, awaits a TaskCompletionSource that the handler completes, and detaches the handler
 * in finally. While scanning mode is enabled, OnGAPScanResponse receives scan events, merges
 * packets per address into a cache and publishes each device once through DeviceFound.
 */
using DORNEVAN.Common;
using DORNEVAN.Common.Logging;
using DORNEVAN.Common.Threading;
using DORNEVAN.Transport.Extensions;
using Author.GlobalConf;
using Bluegiga;
using Bluegiga.BLE.Events.GAP;
using Bluegiga.BLE.Responses.GAP;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using JALTENIX.Peripheral.BLE;

namespace DORNEVAN.Transport.RF.Bluegiga
{
	/// <summary>
	/// Holds two separate scanning flags: ScanningModeEnabled follows the module's
	/// acknowledgements, and IsInScanning follows the outcome of the Signal methods.
	/// </summary>
	sealed class BluegigaLowLevelDeviceManager : ILowLevelDeviceManager, IBleDeviceByAddress
	{
		/// <summary>
		/// Per-device cache keyed by the hash code of the sender address. It is filled by
		/// OnGAPScanResponse and emptied only by CleanDeviceCache, and each entry's Dispatched flag
		/// keeps a device from being reported twice.
		/// </summary>
		readonly ConcurrentDictionary<int, BluegigaDeviceInfo> deviceInfoDictionary = [];
		readonly CompositeDisposable disposables = [];
		readonly BluegigaModuleManager moduleManager;
		readonly ILoggerFactory loggerFactory;
		readonly ILogger<BluegigaLowLevelDeviceManager> logger;
		/// <summary>
		/// OnNext is called straight from the BGLib scan event handler, so subscribers run on
		/// whatever thread BGLib raises that event.
		/// </summary>
		readonly Subject<ILowLevelDevice> deviceFoundSubject = new();
		/// <summary>
		/// Plain ints so Volatile and Interlocked can operate on them. The bool properties map
		/// true and false to 1 and 0.
		/// </summary>
		int currentDiscoveryMode = (int)DiscoveryModeStatus.None;
		int isInitialized = 0;
		int isInScanning = 0;
		/// <summary>
		/// Set to 1 only when the module accepts the discover command, and back to 0 when the
		/// end-procedure response arrives; the lookups use it to decide whether to send the
		/// deactivate command.
		/// </summary>
		int scanningModeEnabled = 0;
		int isDisposed = 0;

		public IObservable<ILowLevelDevice> DeviceFound => deviceFoundSubject;
		public IObservable<DeviceManagerStatus> Status { get; }
		public DeviceManagerStatus CurrentStatus { get; private set; }
		public PHY_IFACE Interface => PHY_IFACE.BLE;
		public bool RequireScanningContinueAfterConnect => true;
		public bool HasInternalDeviceCache => true;
		public DiscoveryModeStatus CurrentDiscoveryMode
		{
			get => (DiscoveryModeStatus)Volatile.Read(ref currentDiscoveryMode);
			private set => Interlocked.Exchange(ref currentDiscoveryMode, (int)value);
		}

		public bool IsInScanning
		{
			get => Volatile.Read(ref isInScanning) != 0;
			private set => Interlocked.Exchange(ref isInScanning, value ? 1 : 0);
		}

		public bool IsDisposed
		{
			get => Volatile.Read(ref isDisposed) != 0;
			private set => Interlocked.Exchange(ref isDisposed, value ? 1 : 0);
		}

		bool ScanningModeEnabled
		{
			get => Volatile.Read(ref scanningModeEnabled) != 0;
			set => Interlocked.Exchange(ref scanningModeEnabled, value ? 1 : 0);
		}

		internal BluegigaModuleConnection ModuleConnection { get; }

		public BluegigaLowLevelDeviceManager(BluegigaModuleManager moduleManager, BluegigaModuleConnection moduleConnection, ILoggerFactory loggerFactory)
		{
			ArgumentNullException.ThrowIfNull(loggerFactory);
			this.moduleManager = moduleManager ?? throw new ArgumentNullException(nameof(moduleManager));
			this.ModuleConnection = moduleConnection ?? throw new ArgumentNullException(nameof(moduleConnection));
			this.loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
			this.logger = loggerFactory.CreateLogger<BluegigaLowLevelDeviceManager>();
			// Do runs per subscription, so CurrentStatus is updated only while something is
			// subscribed to Status.
			this.Status = moduleConnection.ManagedStatus.Do(e => CurrentStatus = e);
		}

		/// <summary>
		/// A packet matches only if the address predicate accepts it and its advertising data holds
		/// a complete local name. A device whose address matches but which sends no name is never
		/// returned, and the wait goes on until the token is cancelled.
		/// </summary>
		public async ValueTask<Result<ILowLevelDevice>> GetDeviceByAddressAsync(Predicate<RFDeviceAddress> address, CancellationToken cancellationToken)
		{
			BGLib bglib = ModuleConnection.NativeBGLib;
			byte[] scanCmd = DeviceCommands.Prebuilt.ScanForAllDevicesCommand;
			byte[] deactivateCmd = DeviceCommands.Prebuilt.DeactivateScanning;
			// RunContinuationsAsynchronously keeps the awaiting code from running inside the BGLib
			// event handler when TrySetResult is called.
			var taskCompletionSource = new TaskCompletionSource<ScanResponseEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);

			void gap_ScanResponse(object sender, ScanResponseEventArgs e)
			{
				var recieved_addr = RFDeviceAddress.Parse(e.sender, null);
				if (address(recieved_addr) && AdvertisingDataParser.TryFind(e.data, AdvertisingDataType.CompleteLocalName, out _))
				{
					// TrySetResult keeps the first match and ignores any later matching packets.
					taskCompletionSource.TrySetResult(e);
				}
			}

			// The handler is attached before the scan command goes out, so a response that arrives
			// straight after the send is not missed.
			bglib.BLEEventGAPScanResponse += gap_ScanResponse;
			try
			{
				Result r0 = await ModuleConnection.SendCommandAsync(scanCmd, cancellationToken).ConfigureAwait(false);
				if (!r0)
				{
					return new InvalidOperationException("Unable send command to find specified device (by MAC address)", r0.Exception);
				}
				// No timeout applies: the token is the only thing that ends the wait without a
				// match, and ToResult turns the cancellation into a failed Result.
				Result<ScanResponseEventArgs> r1 = await taskCompletionSource.Task.WaitAsync(cancellationToken).ToResult().ConfigureAwait(false);
				if (!r1)
				{
					return new InvalidOperationException("Failed to find specified device (by advertising name)", r1.Exception);
				}

				ScanResponseEventArgs e = r1.Value;

				List<AdvertisingData> advertisingData = AdvertisingDataParser.Parse(e.data);
				BluegigaDeviceInfo newDevInfo = new()
				{
					AdvertisingName = advertisingData.GetAdvertisingName().Value,
				};

				ILogger<BluegigaLowLevelDevice> loggerLLD = loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
				// The one parsed packet is passed as both the advertising data and the scan
				// response data, because the lookup captures only a single packet.
				BluegigaAdvertisingInfoService advertisingInfo = new(advertisingData, advertisingData);
				// The returned device is neither added to the cache nor published on DeviceFound.
				ILowLevelDevice rssd = new BluegigaLowLevelDevice(this, new PhysicalAddress(e.sender), e.address_type, advertisingInfo, e.rssi, loggerLLD);
				return Result.Ok(rssd);
			}
			finally
			{
				// Scanning is turned off on every exit from this lookup, including failure and
				// cancellation, unless continuous scanning is on.
				if (!ScanningModeEnabled)
					await ModuleConnection.SendCommandAsync(deactivateCmd, CancellationToken.None).ConfigureAwait(false);
				// Detached after the deactivate command, so the handler stays attached until
				// scanning has been told to stop.
				bglib.BLEEventGAPScanResponse -= gap_ScanResponse;
			}
		}

		/// <summary>
		/// Matches on the ASCII form of the complete-local-name field; packets without that field
		/// never reach the predicate.
		/// </summary>
		public async ValueTask<Result<ILowLevelDevice>> GetDeviceByNameAsync(Predicate<string> name, CancellationToken cancellationToken)
		{
			BGLib bglib = ModuleConnection.NativeBGLib;
			byte[] scanCmd = DeviceCommands.Prebuilt.ScanForAllDevicesCommand;
			var taskCompletionSource = new TaskCompletionSource<ScanResponseEventArgs>(TaskCreationOptions.RunContinuationsAsynchronously);

			void gap_ScanResponse(object sender, ScanResponseEventArgs e)
			{
				if (AdvertisingDataParser.TryFind(e.data, AdvertisingDataType.CompleteLocalName, out AdvertisingData? entry) && name(entry.ToAsciiString()))
				{
					taskCompletionSource.TrySetResult(e);
				}
			}

			bglib.BLEEventGAPScanResponse += gap_ScanResponse;
			try
			{
				Result r0 = await ModuleConnection.SendCommandAsync(scanCmd, cancellationToken).ConfigureAwait(false);
				if (!r0)
				{
					return new InvalidOperationException("Unable send command to find specified device (by advertising name)", r0.Exception);
				}

				Result<ScanResponseEventArgs> r1 = await taskCompletionSource.Task.WaitAsync(cancellationToken).ToResult().ConfigureAwait(false);

				if (!r1)
				{
					return new InvalidOperationException("Failed to find specified device (by advertising name)", r1.Exception);
				}

				ScanResponseEventArgs e = r1.Value;

				List<AdvertisingData> advertisingData = AdvertisingDataParser.Parse(e.data);
				BluegigaDeviceInfo newDevInfo = new()
				{
					AdvertisingName = advertisingData.GetAdvertisingName().Value,
				};

				ILogger<BluegigaLowLevelDevice> loggerLLD = loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
				BluegigaAdvertisingInfoService advertisingInfo = new(advertisingData, advertisingData);
				ILowLevelDevice rssd = new BluegigaLowLevelDevice(this, new PhysicalAddress(e.sender), e.address_type, advertisingInfo, e.rssi, loggerLLD);
				return Result.Ok(rssd);
			}
			finally
			{
				// As in the lookup by address, scanning ends with the lookup unless continuous
				// scanning is on.
				if (!ScanningModeEnabled)
					await ModuleConnection.SendCommandAsync(DeviceCommands.Prebuilt.DeactivateScanning, CancellationToken.None).ConfigureAwait(false);
				bglib.BLEEventGAPScanResponse -= gap_ScanResponse;
			}
		}

		/// <summary>
		/// OnDisposing runs before IsDisposed is set, so the flag only turns true after the module
		/// connection has been disposed.
		/// </summary>
		public void Dispose()
		{
			if (IsDisposed)
			{
				return;
			}

			OnDisposing(true);

			IsDisposed = true;
			GC.SuppressFinalize(this);
		}

		public async Task<Result>
			SignalStartScanningAsync(CancellationToken cancellationToken)
		{
			// Both checks return a failed Result without waiting on the module.
			if (this.IsDisposed)
			{
				return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));
			}
			else if (cancellationToken.IsCancellationRequested)
			{
				return new OperationCanceledException("Start scanning signal has been cancelled", cancellationToken);
			}
			// A failed readiness result is passed back unchanged, without the "Failed to start
			// scanning" wrapper.
			Result readytResult = await moduleManager.WaitForConnectionReady(cancellationToken);
			if (!readytResult)
			{
				return readytResult;
			}
			else
			{
				logger?.ZeroLogDebug($"Signalling start device discovery");
			}

			// Scan parameters are set before discovery starts; if this step fails, no discover
			// command is sent.
			Result r0 = await SetScanParametersAsync(cancellationToken).ConfigureAwait(false);
			if (!r0)
			{
				return new InvalidOperationException("Failed to start scanning", r0.Exception);
			}

			Result r1 = await BeginScanningAsync(cancellationToken).ConfigureAwait(false);
			if (!r1)
			{
				return new InvalidOperationException("Failed to start scanning", r1.Exception);
			}

			// Set after both steps succeed, including when BeginScanningAsync returned early
			// because scanning was already enabled.
			IsInScanning = true;
			CurrentDiscoveryMode = DiscoveryModeStatus.Start;
			return Result.Ok();
		}

		public async Task<Result>
			SignalStopScanningAsync(CancellationToken cancellationToken)
		{
			if (this.IsDisposed)
				return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));
			else if (cancellationToken.IsCancellationRequested)
				return new OperationCanceledException(cancellationToken);

			Result readytResult = await moduleManager.WaitForConnectionReady(cancellationToken);
			if (!readytResult)
			{
				return readytResult;
			}
			else
			{
				logger?.ZeroLogDebug($"Signalling stop device discovery");
			}

			// EndScanningAsync returns Ok when scanning mode is not enabled, so a second stop
			// still succeeds and sets the mode to Stop.
			Result r = await EndScanningAsync(cancellationToken).ConfigureAwait(false);
			if (!r)
			{
				return new InvalidOperationException("Failed to stop scanning", r.Exception);
			}

			IsInScanning = false;
			CurrentDiscoveryMode = DiscoveryModeStatus.Stop;
			return Result.Ok();
		}

		/// <summary>
		/// Clearing the cache also drops the Dispatched flags, so devices still advertising are
		/// reported again on DeviceFound.
		/// </summary>
		public void CleanDeviceCache()
		{
			deviceInfoDictionary.Clear();
		}

		internal async Task<Result> SetScanParametersAsync(CancellationToken ct)
		{
			if (this.IsDisposed)
			{
				return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));
			}
			var taskCompletionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

			var bglib = ModuleConnection.NativeBGLib;

			// The handler below completes the task only when the module returns result code 0; any
			// other code becomes an exception whose message comes from ErrorCodeConv.
			byte[] cmd = DeviceCommands.PrepareSetScanParametersCommand(200, 200, true);
			void gap_SetScanParameters(object sender, SetScanParametersEventArgs e)
			{
				if (e.result == 0)
				{
					taskCompletionSource.TrySetResult();
				}
				else
				{
					taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(e.result)));
				}
			}

			bglib.BLEResponseGAPSetScanParameters += gap_SetScanParameters;

			try
			{
				Result r0 = await ModuleConnection.SendCommandAsync(cmd, ct);
				if (!r0)
				{
					return new InvalidOperationException("Unable to set scan parameters to start scanning", r0.Exception);
				}

				// Only the send observes ct; this await ends when the scan-parameters response
				// handler runs.
				return await taskCompletionSource.Task.ToResult();
			}
			finally
			{
				bglib.BLEResponseGAPSetScanParameters -= gap_SetScanParameters;
			}
		}

		internal async Task<Result> BeginScanningAsync(CancellationToken ct)
		{
			if (this.IsDisposed)
			{
				return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));
			}
			var taskCompletionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

			var bglib = ModuleConnection.NativeBGLib;

			// Scanning mode is already enabled: skip this attempt entirely.
			if (this.ScanningModeEnabled)
			{
				logger?.ZeroLogDebug($"Begining BLED112 discovery: scanning already enabled");
				return Result.Ok();
			}

			var cmd = DeviceCommands.Prebuilt.ScanForAllDevicesCommand;
			// Attaching OnGAPScanResponse only after the module accepts the command ties the cache
			// feed to an acknowledged start; a nonzero result leaves the flag unset and the
			// handler detached.
			void gap_Discover(object sender, DiscoverEventArgs e)
			{
				if (e.result != 0)
				{
					taskCompletionSource.TrySetException(new InvalidOperationException(ErrorCodeConv.ToString(e.result)));
					return;
				}
				taskCompletionSource.TrySetResult();
				this.ScanningModeEnabled = true;
				bglib.BLEEventGAPScanResponse += this.OnGAPScanResponse;
			}

			bglib.BLEResponseGAPDiscover += gap_Discover;
			try
			{
				var r0 = await ModuleConnection.SendCommandAsync(cmd, ct);
				if (!r0)
				{
					return new InvalidOperationException("Unable to start active scanning for devices", r0.Exception);
				}

				return await taskCompletionSource.Task.ToResult();
			}
			finally
			{
				bglib.BLEResponseGAPDiscover -= gap_Discover;
			}
		}

		/// <summary>
		/// Returns Ok without sending anything when scanning mode is off, which makes repeated
		/// stops harmless.
		/// </summary>
		internal async Task<Result> EndScanningAsync(CancellationToken ct)
		{
			if (this.IsDisposed)
			{
				return new ObjectDisposedException(nameof(BluegigaLowLevelDeviceManager));
			}
			if (!this.ScanningModeEnabled)
			{
				logger?.ZeroLogDebug($"Ending BLED112 discovery: scanning not enabled");
				return Result.Ok();
			}
			var taskCompletionSource = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);

			var bglib = ModuleConnection.NativeBGLib;

			byte[] cmd = DeviceCommands.Prebuilt.DeactivateScanning;

			// Completes on any end-procedure response; this clears the flag and detaches
			// OnGAPScanResponse, so the device cache stops receiving packets.
			void gap_EndProcedure(object sender, EndProcedureEventArgs e)
			{
				taskCompletionSource.TrySetResult();
				this.ScanningModeEnabled = false;
				bglib.BLEEventGAPScanResponse -= this.OnGAPScanResponse;
			}

			bglib.BLEResponseGAPEndProcedure += gap_EndProcedure;
			try
			{
				Result r0 = await ModuleConnection.SendCommandAsync(cmd, ct).ConfigureAwait(false);
				if (!r0)
				{
					return new InvalidOperationException("Unable to deactivate scanning mode", r0.Exception);
				}

				return await taskCompletionSource.Task.ToResult();
			}
			finally
			{
				bglib.BLEResponseGAPEndProcedure -= gap_EndProcedure;
			}
		}

		/// <summary>
		/// The manager disposes the module connection it was given, so the connection is unusable
		/// after this manager is disposed.
		/// </summary>
		void OnDisposing(bool disposing)
		{
			this.disposables.Dispose();
			ModuleConnection.Dispose();
		}

		/// <summary>
		/// Merges a device's advertising packets and its scan response into one cache entry and
		/// reports each device once. A scannable advert (0 or 6) makes a scan response expected,
		/// and the report waits for it. A non-connectable advert (2) is stored and reported at once only if no
		/// scannable advert was seen first. A scan response (4) is stored and reported only after a
		/// scannable advert, and is dropped otherwise.
		/// </summary>
		void OnGAPScanResponse(object sender, ScanResponseEventArgs e)
		{
			PhysicalAddress margeAddress = e.sender.ToPhysicalAddress();
			int deviceHash = margeAddress.GetHashCode();
			// An entry is created for every sender, even when its packet is dropped below or has
			// an unknown type.
			var deviceInfo = deviceInfoDictionary.GetOrAdd(deviceHash, new BluegigaDeviceInfo() { Address = margeAddress });

			logger.ZeroLogDebug("Device: address={0}; address_type={1}; rssi={2}; packet={3}", margeAddress, e.address_type, e.rssi, e.packet_type switch
			{
				0 => "ADV_IND",
				6 => "ADV_SCAN_IND",
				2 => "ADV_NONCONN_IND",
				4 => "SCAN_RSP",
				_ => "UNKNOWN",
			});

			bool processReport = false;
			switch (e.packet_type)
			{
				case 0: // ADV_IND
				case 6: // ADV_SCAN
					{
						// Every scannable advert appends its parsed entries, so repeated adverts
						// add to the list again.
						AdvertisingDataParser.Parse(e.data).ForEach(deviceInfo.AdvertisingData.Add);
						deviceInfo.ScannableExpected = true;
						break;
					}
				case 2: // ADV_NONCONN_IND
					{
						// Example: after an ADV_IND from the same address has set
						// ScannableExpected, a later ADV_NONCONN_IND from it is dropped and
						// triggers no report.
						if (!deviceInfo.ScannableExpected)
						{
							AdvertisingDataParser.Parse(e.data).ForEach(deviceInfo.AdvertisingData.Add);
							processReport = true;
						}
						break;
					}
				case 4: // SCAN_RSP
					{
						// A scan response that arrives before any scannable advert is discarded,
						// and it is not kept for later.
						if (deviceInfo.ScannableExpected)
						{
							AdvertisingDataParser.Parse(e.data).ForEach(deviceInfo.ScanResponseData.Add);
							processReport = true;
						}
						break;
					}
				default:
					break;
			}

			if (processReport)
			{

				// Once an entry is dispatched, later packets still extend its lists but publish
				// nothing. Example: ADV_IND (nothing is published) followed by SCAN_RSP publishes
				// one device, and the next SCAN_RSP from that address adds data only.
				if (!deviceInfo.Dispatched)
				{
					deviceInfo.Dispatched = true;
					var deviceLoggerFactory = this.loggerFactory.CreateLogger<BluegigaLowLevelDevice>();
					BluegigaAdvertisingInfoService advertisingInfo = new(deviceInfo.AdvertisingData, deviceInfo.ScanResponseData);
					// The address type and RSSI come from the packet that completed the report,
					// not from the first advert.
					var device = new BluegigaLowLevelDevice(this, margeAddress, e.address_type, advertisingInfo, e.rssi, deviceLoggerFactory);
					deviceFoundSubject.OnNext(device);
				}
			}
		}
	}
}
