/*
 * Connects the BLED112 dongle to the transport layer. A helper lists serial ports with the
 * dongle's USB vendor and product IDs and turns address bytes into a PhysicalAddress. The
 * registration point builds the low-level device manager: one BGLib parser is shared by the data
 * stream that feeds it port bytes and by the module connection, and the stream goes to a module
 * manager built on a serial port enumerator.
 */
using System;
using System.Collections.Generic;
using DORNEVAN.Common;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Transport;
using DORNEVAN.Transport.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Author.GlobalConf;
using Bluegiga;
using Bluegiga.BLE.Events.Connection;
using Bluegiga.BLE.Responses.System;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class BluegigaHelper
{
	private const UInt16 vid = 9304;

	private const UInt16 pid = 1;

	public static IEnumerable<SerialPortInfo> GetAvailableComPorts()
	{
		// These literals have the same values as the vid and pid constants above.
		return PortsEnumerator.GetAllSerialPorts(9304, 1);
	}

	public static System.Net.NetworkInformation.PhysicalAddress ToPhysicalAddress(byte[] self)
	{
		if (self == null)
		{
			throw new ArgumentNullException("self");
		}
		return new System.Net.NetworkInformation.PhysicalAddress(self);
	}
}

public sealed class BluegigaDeviceRegistrationPoint : IDeviceRegistrationPoint
{
	private const Int32 vid = 9304;

	private const Int32 pid = 1;

	public String Name => "BLED112";

	public PHY_IFACE Interface => PHY_IFACE.RF;

	public InterfacePriority Priority => InterfacePriority.RF;

	public ILowLevelDeviceManager RegisterProvider(IServiceProvider serviceProvider)
	{
		// Both services have to be registered, since GetRequiredService throws when one is
		// missing.
		ILoggerFactory requiredService = serviceProvider.GetRequiredService<ILoggerFactory>();
		IExternalSerialPortChangedNotifier requiredService2 = serviceProvider.GetRequiredService<IExternalSerialPortChangedNotifier>();
		// This single BGLib instance is passed to both the data stream and the module connection.
		BGLib bglib = new BGLib();
		BGLibDataStream dataStream = new BGLibDataStream(bglib);
		BluegigaModuleManager moduleManager = new BluegigaModuleManager(new DotNetCommunicationEnumerator(1, 9304, requiredService2), dataStream);
		BluegigaModuleConnection moduleConnection = new BluegigaModuleConnection(bglib, moduleManager, requiredService);
		return new BluegigaLowLevelDeviceManager(moduleManager, moduleConnection, requiredService);
	}

	public Boolean TestProvider()
	{
		// Always reports the provider as usable, without any check.
		return true;
	}
}
