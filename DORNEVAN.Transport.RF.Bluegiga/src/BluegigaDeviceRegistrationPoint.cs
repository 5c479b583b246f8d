/*
 * Registers the BLED112 dongle as a BLE interface and, on request, builds its device-management
 * chain from services in the given provider. One BGLib instance is shared by the data stream and
 * by the module connection. The stream hands received serial bytes to that instance's parser, so
 * both sides see the same parser state.
 */
using DORNEVAN.Driver.ComPort;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using Author.GlobalConf;

namespace DORNEVAN.Transport.RF.Bluegiga;

/// <summary>
/// Класс, организующий работу с bluetooth устройствами на основе работы с последовательными портами
/// </summary>
public sealed class BluegigaDeviceRegistrationPoint : IDeviceRegistrationPoint {
    private const int vid = 0x2458; // Вендор
    private const int pid = 1; // Продукт

    public string Name => "BLED112";

    public PHY_IFACE Interface => PHY_IFACE.BLE;

    public InterfacePriority Priority => InterfacePriority.RfBluetooth;

    /// <summary>
    /// регистрация порта
    /// </summary>
    /// <param name="serviceProvider">провайдер сервисов</param>
    /// <returns>менеджер управления низкоуровневыми устройствами</returns>
    public ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider) {
        ILoggerFactory loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
        IExternalSerialPortChangedNotifier notifier = serviceProvider.GetRequiredService<IExternalSerialPortChangedNotifier>();

        // Created first because the stream and the connection below must both hold this same
        // instance.
        var bglib = new global::Bluegiga.BGLib();
        var stream = new BGLibDataStream(bglib);

        // The enumerator is given pid before vid, along with the serial-port change notifier.
        var devManager = new BluegigaModuleManager(new DotNetCommunicationEnumerator(pid, vid, notifier), stream);
        var connection = new BluegigaModuleConnection(bglib, devManager, loggerFactory);

        return new BluegigaLowLevelDeviceManager(devManager, connection, loggerFactory);
    }

    /// <summary>
    /// Reports the provider as usable without any check.
    /// </summary>
    public bool TestProvider() => true;
}
