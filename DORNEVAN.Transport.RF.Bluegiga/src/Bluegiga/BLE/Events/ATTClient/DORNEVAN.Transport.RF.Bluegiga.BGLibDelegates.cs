// Left out of the build (see README): the first commit's BGLib delegate declarations that name EventArgs
// nothing defines (the 11 that DORNEVAN.Transport.RF.Bluegiga uses are declared in stubs/BGLib beside their EventArgs).
using System.ComponentModel;

namespace Bluegiga.BLE.Events.ATTClient {
    /// <summary>
    /// Connection attribute found event<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void AttributeFoundEventHandler(object sender,AttributeFoundEventArgs e);
    /// <summary>
    /// Received indication event.<br />Whenever a procedure is (not) completed e.g. because of disconnect,
    /// security procedure or new bonding or error in link.<br />result = 0 Procedure completed successfully.<br />result = 0x?????
    /// (picked from BLE specification) Procedure failed due to an error.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void IndicatedEventHandler(object sender,IndicatedEventArgs e);
    /// <summary>
    /// GATT read multiple response<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void ReadMultipleResponseEventHandler(object sender,ReadMultipleResponseEventArgs e);
}
namespace Bluegiga.BLE.Events.Attributes {
    /// <summary>
    /// Attribute status report<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void StatusEventHandler(object sender,StatusEventArgs e);
    /// <summary>
    /// Dynamic attribute is read by remote user<br />Stack uses this information to update
    /// attribute value with current GATT database state before sending a response
    /// to the connection.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void UserReadRequestEventHandler(object sender,UserReadRequestEventArgs e);
    /// <summary>
    /// Attribute value has been changed by local GATT server or by remote client<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void ValueEventHandler(object sender,ValueEventArgs e);
}
namespace Bluegiga.BLE.Events.Connection {
    /// <summary>
    /// Feature negotiation was completed<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void FeatureIndEventHandler(object sender,FeatureIndEventArgs e);
    /// <summary>
    /// Packet was received in RF test mode<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void RawRXEventHandler(object sender,RawRXEventArgs e);
    /// <summary>
    /// Connection version information.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void VersionIndEventHandler(object sender,VersionIndEventArgs e);
}
namespace Bluegiga.BLE.Events.DFU {
    /// <summary>
    /// Signals to host that device has restarted and is now in specific mode.<br />
    /// Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void BootEventHandler(object sender,BootEventArgs e);
}
namespace Bluegiga.BLE.Events.Flash {
    /// <summary>
    /// Reports the current value of a PS key that has been requested with the ps_request_read()
    /// method.<br /><br />This event and the event columns in the parameter list
    /// descriptions below are deprecated, and will be removed in a future release.
    /// Please use the ps_key instead.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void PSKeyEventHandler(object sender,PSKeyEventArgs e);
}
namespace Bluegiga.BLE.Events.GAP {
    /// <summary>
    /// Reports the current mode of operation.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void ModeChangedEventHandler(object sender,ModeChangedEventArgs e);
}
namespace Bluegiga.BLE.Events.Hardware {
    /// <summary>
    /// Reports the ADC value that has been requested with the adc_read() method.<br />
    /// <br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void ADCResultEventHandler(object sender,ADCResultEventArgs e);
    /// <summary>
    /// Reports the current state of the comparator output.<br />See hardware.analog_comparator_read
    /// method for details.
    /// </summary>
    public delegate void AnalogComparatorStatusEventHandler(object sender,AnalogComparatorStatusEventArgs e);
    /// <summary>
    /// This event is produced when an IO port status change is detected.<br />
    /// <br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void IOPortStatusEventHandler(object sender,IOPortStatusEventArgs e);
    /// <summary>
    /// This event is produced whenever a periodic soft timer interrupt occurs. There are four
    /// standard frequencies for these timer comparator events, and the configration
    /// includes a Top and comparator value for dynamic frequency setting.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void SoftTimerEventHandler(object sender,SoftTimerEventArgs e);
}
namespace Bluegiga.BLE.Events.SM {
    /// <summary>
    /// Signals that the bonding procedure has completed successfully.<br />
    /// Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void BondStatusEventHandler(object sender,BondStatusEventArgs e);
    /// <summary>
    /// Signals that bonding procedure has failed.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void BondingFailEventHandler(object sender,BondingFailEventArgs e);
    /// <summary>
    /// This event indicates that the bond manager has generated a 6-digit passkey
    /// to be displayed to user. User needs to enter this passkey to the remote
    /// device.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void PasskeyDisplayEventHandler(object sender,PasskeyDisplayEventArgs e);
    /// <summary>
    /// This event indicates that the bond manager has requested a passkey from user to
    /// proceed with bonding procedure.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void PasskeyRequestEventHandler(object sender,PasskeyRequestEventArgs e);
    /// <summary>
    /// Main event that is used to transfer encrypted SMP data between BLE and
    /// higher level applications.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void SMPDataEventHandler(object sender,SMPDataEventArgs e);
}
namespace Bluegiga.BLE.Events.System {
    /// <summary>
    /// Signals to application firmware that the device has restarted.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void BootEventHandler(object sender,BootEventArgs e);
    /// <summary>
    /// This event is produced if the system command debug_printf() is used.
    /// <br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void DebugEventHandler(object sender,DebugEventArgs e);
    /// <summary>
    /// This event is produced whenever a watermark level has been reached on an endpoint.
    /// <br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void EndpointWatermarkRXEventHandler(object sender,EndpointWatermarkRXEventArgs e);
    /// <summary>
    /// This event is produced whenever a watermark level has been reached on an endpoint.
    /// <br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void EndpointWatermarkTXEventHandler(object sender,EndpointWatermarkTXEventArgs e);
    /// <summary>
    /// There was a no license key event<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void NoLicenseKeyEventHandler(object sender,NoLicenseKeyEventArgs e);
    /// <summary>
    /// This event reports all detected HCI protocol errors.<br />It is up to the
    /// application what to do with these events - they can be used for debugging or
    /// error logging.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void ProtocolErrorEventHandler(object sender,ProtocolErrorEventArgs e);
    /// <summary>
    /// This is the informative event supported by modules with v-ScriptingTM. You will get a more
    /// detailed exception event is during script execution.<br />Threading: No constraints on thread calling for event
    /// </summary>
    public delegate void ScriptFailureEventHandler(object sender,ScriptFailureEventArgs e);
}
namespace Bluegiga.BLE.Responses.ATTClient {
    /// <summary>
    /// Write an attribute to an attribute server on a remote device
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void AttributeWriteEventHandler(object sender,AttributeWriteEventArgs e);
    /// <summary>
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ExecuteWriteEventHandler(object sender,ExecuteWriteEventArgs e);
    /// <summary>
    /// This command finds the handles of the primary services. <br />Returns att_handleend if no value avaialble to be read, may still return attclient_attribute_found events
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void FindByTypeValueEventHandler(object sender,FindByTypeValueEventArgs e);
    /// <summary>
    /// Discovers all the attribute handles and their types in a given range on a remote
    /// device.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void FindInformationEventHandler(object sender,FindInformationEventArgs e);
    /// <summary>
    /// Handling of indicate confirm messages<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void IndicateConfirmEventHandler(object sender,IndicateConfirmEventArgs e);
    /// <summary>
    /// Write an attribute to an attribute server on a remote device. The attribute value is
    /// allowed to be longer than ATT_MTU-3 bytes.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PrepareWriteEventHandler(object sender,PrepareWriteEventArgs e);
    /// <summary>
    /// This command reads the values of attributes with the specified type group from a
    /// remote GATT server.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadByGroupTypeEventHandler(object sender,ReadByGroupTypeEventArgs e);
    /// <summary>
    /// Read an attribute value from a remote device
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadByHandleEventHandler(object sender,ReadByHandleEventArgs e);
    /// <summary>
    /// This command reads the values of attributes with the specified type from a remote
    /// GATT server.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadByTypeEventHandler(object sender,ReadByTypeEventArgs e);
    /// <summary>
    /// Read a long attribute from a remote device
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadLongEventHandler(object sender,ReadLongEventArgs e);
    /// <summary>
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadMultipleEventHandler(object sender,ReadMultipleEventArgs e);
}
namespace Bluegiga.BLE.Responses.Attributes {
    /// <summary>
    /// Read the status bitmask and the current value of an attribute in the local GATT
    /// database.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadEventHandler(object sender,ReadEventArgs e);
    /// <summary>
    /// Read the type, status, and value of an attribute from the local GATT database.
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadTypeEventHandler(object sender,ReadTypeEventArgs e);
    /// <summary>
    /// Read the status bitmask and the current value of an attribute in the local GATT
    /// database.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SendEventHandler(object sender,SendEventArgs e);
    /// <summary>
    /// This command must be used to send a response to a read request for a dynamic attribute
    /// (type = attributes_attribute_change_type_read_request). If error code is
    /// non-zero, the attribute value in database is not updated.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void UserReadResponseEventHandler(object sender,UserReadResponseEventArgs e);
    /// <summary>
    /// This command must be used to send a response to a write request for a dynamic attribute (type =
    /// attributes_attribute_change_type_write_request). <br />If error code is non-zero,
    /// the attribute value in database is not updated.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void UserWriteResponseEventHandler(object sender,UserWriteResponseEventArgs e);
    /// <summary>
    /// Write an attribute value in the local GATT database.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void WriteEventHandler(object sender,WriteEventArgs e);
}
namespace Bluegiga.BLE.Responses.Connection {
    /// <summary>
    /// Get information about current channel map.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ChannelMapGetEventHandler(object sender,ChannelMapGetEventArgs e);
    /// <summary>
    /// Set channel classification<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ChannelMapSetEventHandler(object sender,ChannelMapSetEventArgs e);
    /// <summary>
    /// Disconnect from remote device<br />Disconnect link terminating it. If reset is enabled, the device returns to its start mode.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void DisconnectEventHandler(object sender,DisconnectEventArgs e);
    /// <summary>
    /// Get information about active connection.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void FeaturesGetEventHandler(object sender,FeaturesGetEventArgs e);
    /// <summary>
    /// Return timestamp from some time.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void GetRssiEventHandler(object sender,GetRssiEventArgs e);
    /// <summary>
    /// Get information about active connection.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void GetStatusEventHandler(object sender,GetStatusEventArgs e);
    /// <summary>
    /// Transmits a packet in RF test mode<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void RawTXEventHandler(object sender,RawTXEventArgs e);
    /// <summary>
    /// Update Connection Parameters<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void UpdateEventHandler(object sender,UpdateEventArgs e);
    /// <summary>
    /// Retrieve version information of remote device.<br />It is necessary to check values before using client procedures.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void VersionUpdateEventHandler(object sender,VersionUpdateEventArgs e);
}
namespace Bluegiga.BLE.Responses.DFU {
    /// <summary>
    /// Set the start address in flash (product...)<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void FlashSetAddressEventHandler(object sender,FlashSetAddressEventArgs e);
    /// <summary>
    /// Firmware upload command for system firmware.<br />Upload new firmware data to be written into flash<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void FlashUploadEventHandler(object sender,FlashUploadEventArgs e);
    /// <summary>
    /// Upload finished<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void FlashUploadFinishEventHandler(object sender,FlashUploadFinishEventArgs e);
    /// <summary>
    /// Reset the system.<br />This method does not have a response, but it produces a startup event after reboot
    /// <br /><br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ResetEventHandler(object sender,ResetEventArgs e);
}
namespace Bluegiga.BLE.Responses.Flash {
    /// <summary>
    /// Erase a flash page<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ErasePageEventHandler(object sender,ErasePageEventArgs e);
    /// <summary>
    /// Defragment PS store. Resulting defragmented PS store will be smaller in size than the current
    /// store whenever possible.<br />This function can only be used before connections are open.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PSDefragEventHandler(object sender,PSDefragEventArgs e);
    /// <summary>
    /// Read all PS keys stored in PS key table <br /><br />This command will produce a
    /// flash_ps_key event for each child object for the parent object it is called
    /// from. This command cannot be called from the root class.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PSDumpEventHandler(object sender,PSDumpEventArgs e);
    /// <summary>
    /// Erase all PS keys stored in PS key table <br /><br />This command will erase all
    /// child objects for the parent object it is called from. This command cannot be
    /// called from the root class.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PSEraseAllEventHandler(object sender,PSEraseAllEventArgs e);
    /// <summary>
    /// Erase one PS key value from the flash PS key table.<br />This command will have no
    /// effect if the key does not exist. After the deletion a PS-defragmentation must
    /// be performed. Deleted keys can still be recovered up to the time the
    /// PS-Defrag method has been called.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PSEraseEventHandler(object sender,PSEraseEventArgs e);
    /// <summary>
    /// Read one PS key value from flash. A flash_ps_key event will be produced by
    /// the system.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PSLoadEventHandler(object sender,PSLoadEventArgs e);
    /// <summary>
    /// Write one PS key value into flash. The key data width is 8 or 32 bits, flash uses
    /// 32 bit boundary for alignment.<br />This command may fail if flash is
    /// highly fragmented.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void PSSaveEventHandler(object sender,PSSaveEventArgs e);
    /// <summary>
    /// Read the flash data from a given address, up to a maximum of 32 bytes.<br />
    /// Reading beyond the end of the flash memory will wrap.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ReadDataEventHandler(object sender,ReadDataEventArgs e);
    /// <summary>
    /// Write flash data to a given address. Max 4 bytes in one command. Only addresses in
    /// upper half of flash are allowed. This command can't be called from lower half of
    /// flash (0x0000 to 0xffff), only from upper half.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void WriteDataEventHandler(object sender,WriteDataEventArgs e);
}
namespace Bluegiga.BLE.Responses.GAP {
    /// <summary>
    /// Start to make a connection to a specified device.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ConnectDirectEventHandler(object sender,ConnectDirectEventArgs e);
    /// <summary>
    /// Select advertisers for automatic connection establishment.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ConnectSelectiveEventHandler(object sender,ConnectSelectiveEventArgs e);
    /// <summary>
    /// Set advertisement and scan response data <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SetAdvDataEventHandler(object sender,SetAdvDataEventArgs e);
    /// <summary>
    /// Set advertising parameters.<br />This command will effect on next enable command.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SetAdvParametersEventHandler(object sender,SetAdvParametersEventArgs e);
    /// <summary>
    /// Set directed connetable mode parameters<br />Initial state on boot is zero address and bluegiga parameters (see gap_set_advparameters).<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SetDirectedConnectableModeEventHandler(object sender,SetDirectedConnectableModeEventArgs e);
    /// <summary>
    /// Set advertising and scanning policies. Controls advertising and scanning filtering modes.<br />
    /// Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SetFilteringEventHandler(object sender,SetFilteringEventArgs e);
    /// <summary>
    /// Set GAP Mode. Change GAP discoverable and connectabe modes, and privacy, scanning and
    /// filtering policies.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SetModeEventHandler(object sender,SetModeEventArgs e);
    /// <summary>
    /// Set Privacy Flags. Controls privacy feature of the GAP layer. Privacy feature should
    /// be enabled before GAP mode is changed.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void SetPrivacyFlagsEventHandler(object sender,SetPrivacyFlagsEventArgs e);
}
namespace Bluegiga.BLE.Responses.Hardware {
    /// <summary>
    /// Starts an ADC (Analog to Digital Converter) measurement. Once the measurement
    /// is ready, an ADC result event is produced by the system. The event contains the
    /// requested ADC conversion result.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void ADCReadEventHandler(object sender,ADCReadEventArgs e);
    /// <summary>
    /// Configures the AC core to trigger interrupts on thegiven conditions.
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void AnalogComparatorConfigIrqEventHandler(object sender,AnalogComparatorConfigIrqEventArgs e);
    /// <summary>
    /// Controls the AC core enable state and power mode. By default the core is off.<br />
    /// Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void AnalogComparatorEnableEventHandler(object sender,AnalogComparatorEnableEventArgs e);
    /// <summary>
    /// Returns the current state of the AC output. 0 = positive input &lt; negative input,
    /// 1 = positive input &gt; negative input.<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void AnalogComparatorReadEventHandler(object sender,AnalogComparatorReadEventArgs e);
    /// <summary>
    /// Read an I2C device attached to the I2C bus<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void I2CReadEventHandler(object sender,I2CReadEventArgs e);
    /// <summary>
    /// Write to an I2C device attached to the I2C bus<br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void I2CWriteEventHandler(object sender,I2CWriteEventArgs e);
    /// <summary>
    /// Configure the direction of specified bits in the port<br />The application can
    /// configure all IO bits of the GPIO port with this command.
    /// <br />Threading: No constraints on thread calling for response
    /// </summary>
    public delegate void IOPortConfigDirectionEventHandler(object sender,IOPortConfigDirectionEventArgs e);
}
