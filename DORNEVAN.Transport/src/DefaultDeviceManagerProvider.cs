/*
 * Lazily builds and caches one low-level device manager per physical interface from registration
 * points added through RegisterProvider. When GetDeviceManager finds no cached manager for an
 * interface, the registration points for that interface are sorted by Priority, each is probed
 * with TestProvider, and passing ones create the manager with the injected service provider. A
 * per-interface flag is set during that search and cleared in finally, and other callers spin
 * until it clears before reading the cached manager. Registration points added after an
 * interface's manager is cached are never consulted for it. Dispose clears registrations and
 * disposes existing managers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DORNEVAN.Common.Async;
using Author.GlobalConf;

namespace DORNEVAN.Transport;

public class DefaultDeviceManagerProvider : IDeviceManagerProvider
{
    private readonly IServiceProvider serviceProvider;
    private readonly List<IDeviceRegistrationPoint> deviceRegistrationPoints;

    /// <summary>
    /// One flag per interface, set while a thread searches the registration points for that
    /// interface and reset in finally; concurrent callers spin on it.
    /// </summary>
    private readonly SafeFlag bleDeviceManagerSetup;
    private readonly SafeFlag usbDeviceManagerSetup;
    private readonly SafeFlag canDeviceManagerSetup;

    /// <summary>
    /// Cached managers, null until a registration point for the interface passes TestProvider, then
    /// returned on every later call.
    /// </summary>
    private ILowLevelDeviceManager bleDeviceManager;
    private ILowLevelDeviceManager usbDeviceManager;
    private ILowLevelDeviceManager canDeviceManager;

    public DefaultDeviceManagerProvider(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));

        deviceRegistrationPoints = new List<IDeviceRegistrationPoint>();

        bleDeviceManagerSetup = new SafeFlag(false);
        usbDeviceManagerSetup = new SafeFlag(false);
        canDeviceManagerSetup = new SafeFlag(false);
    }

    public void Initialize()
    {

    }

    public void Dispose()
    {
        deviceRegistrationPoints.Clear();
        bleDeviceManager?.Dispose();
        usbDeviceManager?.Dispose();
        canDeviceManager?.Dispose();
    }

    public void RegisterProvider(IDeviceRegistrationPoint deviceRegistrationPoint)
    {
        if (deviceRegistrationPoint == null) throw new ArgumentNullException(nameof(deviceRegistrationPoint));
        // Duplicates are found with List.Contains, so by the registration point's Equals; adding
        // the same instance twice throws.
        if (deviceRegistrationPoints.Contains(deviceRegistrationPoint))
            throw new InvalidOperationException("Device manager already registered");
        deviceRegistrationPoints.Add(deviceRegistrationPoint);
    }

    public ILowLevelDeviceManager GetDeviceManager(PHY_IFACE iface)
    {
        // wireless maps to the BLE manager; any value other than these three throws
        // InvalidOperationException.
        return iface switch
        {
            PHY_IFACE.wireless => this.GetBleDeviceManager(),
            PHY_IFACE.usb => this.GetUsbDeviceManager(),
            PHY_IFACE.can => this.GetCanDeviceManager(),
            _ => throw new InvalidOperationException("Invalid interface type to be used with application"),
        };
    }

    private ILowLevelDeviceManager GetBleDeviceManager()
    {
        if (bleDeviceManagerSetup.Value)
        {
            SpinWait.SpinUntil(() => !bleDeviceManagerSetup.Value);
        }

        // A null result is not cached, so when no provider passed, the next call runs the whole
        // search again.
        if (bleDeviceManager != null) return bleDeviceManager;
        bleDeviceManagerSetup.Set();

        try
        {
            // OrderBy sorts ascending by the InterfacePriority value; the loop does not stop at
            // the first success, so each passing provider replaces the field and the last passing
            // one in this order is kept.
            var deviceManagers = deviceRegistrationPoints.Where(e => e.Interface == PHY_IFACE.wireless).OrderBy(e => e.Priority);
            foreach (var deviceManagerProvider in deviceManagers)
            {
                if (!deviceManagerProvider.TestProvider()) continue;
                bleDeviceManager = deviceManagerProvider.RegisterProvider(serviceProvider);
            }
        }
        finally
        {
            // If TestProvider or RegisterProvider throws, the flag is still cleared so later
            // callers do not wait forever.
            bleDeviceManagerSetup.Reset();
        }

        return bleDeviceManager;
    }

    /// <summary>
    /// Same steps as the BLE lookup, using the USB flag, field and registration points.
    /// </summary>
    private ILowLevelDeviceManager GetUsbDeviceManager()
    {
        if (usbDeviceManagerSetup.Value)
        {
            SpinWait.SpinUntil(() => !usbDeviceManagerSetup.Value);
        }

        if (usbDeviceManager != null) return usbDeviceManager;
        usbDeviceManagerSetup.Set();

        try
        {
            var deviceManagers = deviceRegistrationPoints.Where(e => e.Interface == PHY_IFACE.usb).OrderBy(e => e.Priority);
            foreach (var deviceManagerProvider in deviceManagers)
            {
                if (!deviceManagerProvider.TestProvider()) continue;
                usbDeviceManager = deviceManagerProvider.RegisterProvider(serviceProvider);
            }
        }
        finally
        {
            usbDeviceManagerSetup.Reset();
        }

        return usbDeviceManager;
    }

    /// <summary>
    /// Same steps as the BLE lookup, using the CAN flag, field and registration points.
    /// </summary>
    private ILowLevelDeviceManager GetCanDeviceManager()
    {
        if (canDeviceManagerSetup.Value)
        {
            SpinWait.SpinUntil(() => !canDeviceManagerSetup.Value);
        }

        if (canDeviceManager != null) return canDeviceManager;
        canDeviceManagerSetup.Set();

        try
        {
            var deviceManagers = deviceRegistrationPoints.Where(e => e.Interface == PHY_IFACE.can).OrderBy(e => e.Priority);
            foreach (var deviceManagerProvider in deviceManagers)
            {
                if (!deviceManagerProvider.TestProvider()) continue;
                canDeviceManager = deviceManagerProvider.RegisterProvider(serviceProvider);
            }
        }
        finally
        {
            canDeviceManagerSetup.Reset();
        }

        return canDeviceManager;
    }
}
