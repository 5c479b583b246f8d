/*
 * Maps Bluegiga disconnect reasons and data service types to transport enums, and builds a name
 * and DFU flag summary from parsed advertising data.
 */
using System;
using System.Collections.Generic;
using DORNEVAN.Transport.Extensions;
using Bluegiga.BLE.Events.Connection;

namespace DORNEVAN.Transport.RF.Bluegiga;

internal static class BledConverters
{
	public static DeviceDisconnectReason ConvertBleDisconnectReason(DisconnectedEventArgs ev)
	{
		// Any reason code other than the four listed, including zero, maps to DisconnectedByHost.
		return ev.reason switch
		{
			390 => DeviceDisconnectReason.NotConnected,
			520 => DeviceDisconnectReason.ConnectionTimeout,
			776 => DeviceDisconnectReason.UnspecifiedReason,
			385 => DeviceDisconnectReason.DeviceWrongState,
			_ => DeviceDisconnectReason.DisconnectedByHost,
		};
	}

	public static CharacteristicType ConvertDataServiceType(DataServiceType dataServiceType)
	{
		// Data service types not listed here become Unknown.
		return dataServiceType switch
		{
			DataServiceType.SoftRevisionCharacteristics => CharacteristicType.SoftRevision,
			DataServiceType.SoftVersionCharacteristics => CharacteristicType.SoftVersion,
			DataServiceType.SerialNumberCharacteristics => CharacteristicType.SerialNumber, 
			_ => CharacteristicType.Unknown,
		};
	}
}

internal sealed class BluegigaAdvertisingInfoService : IAdvertisingDataService
{
	public String LocalName { get; }

	public Boolean IsDFU { get; }

	/// <summary>
	/// A missing or blank name becomes an empty string and a missing service list becomes false, so
	/// both properties are always set after construction.
	/// </summary>
	public BluegigaAdvertisingInfoService(IReadOnlyList<AdvertisingData> advertisingData)
	{
		ArgumentNullException.ThrowIfNull(advertisingData, "advertisingData");
		LocalName = advertisingData.GetAdvertisingName().ValueOr(string.Empty);
		IsDFU = advertisingData.GetDFUService().ValueOr(false);
	}
}
