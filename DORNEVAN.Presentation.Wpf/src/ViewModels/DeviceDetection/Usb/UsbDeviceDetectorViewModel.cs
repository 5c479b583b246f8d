/*
 * Device detector view model fixed to the USB interface; it only passes PHY_USB and the service
 * provider to its base.
 */
using System;
using Author;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Usb;

public class UsbDeviceDetectorViewModel: AbstractDeviceDetectorViewModel
{
    public UsbDeviceDetectorViewModel(IServiceProvider serviceProvider) 
        : base(serviceProvider, GlobalConf.PHY_IFACE_TYPE.PHY_USB)
    { }
}
