/*
 * Device detector view model fixed to the BLE interface; it only passes PHY_BTLE and the service
 * provider to its base.
 */
using System;
using Author;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Ble;

public class BleDeviceDetectorViewModel: AbstractDeviceDetectorViewModel
{
    public BleDeviceDetectorViewModel(IServiceProvider serviceProvider) 
        : base(serviceProvider, GlobalConf.PHY_IFACE_TYPE.PHY_BTLE)
    { }
}
