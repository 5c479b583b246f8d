/*
 * Registers the CanProg adapter as a CAN interface provider. RegisterProvider takes a logger
 * factory and a serial port change notifier from the service container. It then builds a device
 * manager whose enumerator filters ports by the fixed USB vendor and product IDs. TestProvider
 * reports the provider as always usable.
 */
using DORNEVAN.Driver.ComPort;
using Author.GlobalConf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DORNEVAN.Transport.Can.CanProg;

/// <summary>
/// Регистратор устройства CanProg.
/// </summary>
/// <inheritdoc cref="IDeviceRegistrationPoint" />
[SuppressMessage("Code Style", "IDE0001:Упростить имя")]
[SuppressMessage("Code Quality", "IDE0079:Удалите ненужную подавленность")]
[SuppressMessage("Minor Bug", "S1068:Unused \"private\" fields should be removed")]
public sealed class CanProgDeviceRegistrationPoint : IDeviceRegistrationPoint
{
    // Код из документации.
    private const int vid = 0x0483;
    private const int pid = 0x5740;

    /// <inheritdoc />
    public string Name => "AUTHOR CanProg";

    /// <inheritdoc />
    public PHY_IFACE_TYPE Interface => PHY_IFACE_TYPE.CAN;

    /// <inheritdoc />
    public InterfacePriority Priority => InterfacePriority.Normal;

    /// <inheritdoc />
    public ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider)
    {
        // GetRequiredService throws InvalidOperationException if either service is not registered,
        // so both must be in the container before this is called.
        var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
        var notifier = serviceProvider.GetRequiredService<IExternalSerialPortChangedNotifier>();

        return new CanProgLowLevelDeviceManager(new DotNetCommunicationEnumerator(pid, vid, notifier), loggerFactory);
    }

    /// <inheritdoc />
    public bool TestProvider()
    {
        return true;
    }
}
