/*
 * Registers the CanProg transport as a high-priority CAN interface and, when asked, builds its
 * low-level device manager from services in the container.
 */
using DORNEVAN.Driver.ComPort;
using Author.GlobalConf;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace DORNEVAN.Transport.Can.CanProg
{
    public sealed class CanProgDeviceRegistrationPoint : IDeviceRegistrationPoint
    {
        public string Name => "AUTHOR CanProg";
        public PHY_IFACE Interface => PHY_IFACE.PHY_CAN;
        public InterfacePriority Priority => InterfacePriority.High;


        const int vid = 0x483;
        const int pid = 0x5740;

        /// <summary>
        /// Both services come from GetRequiredService, so a container lacking a logger factory or
        /// serial-port change notifier throws here instead of yielding null.
        /// </summary>
        public ILowLevelDeviceManager? RegisterProvider(IServiceProvider serviceProvider)
        {
            var loggerFactory = serviceProvider.GetRequiredService<ILoggerFactory>();
            var ports = serviceProvider.GetRequiredService<IExternalSerialPortChangedNotifier>();

            return new CanProgLowLevelDeviceManager(new DotNetCommunicationEnumerator(pid, vid, ports), loggerFactory);
        }

        public bool TestProvider() => true;
    }
}
