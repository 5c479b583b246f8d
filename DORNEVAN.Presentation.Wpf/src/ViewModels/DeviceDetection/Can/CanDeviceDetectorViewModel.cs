/*
 * Device detector view model fixed to the CAN interface; it only passes PHY_CAN and the service
 * provider to its base.
 */
using System;
using Author;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Can;

public class CanDeviceDetectorViewModel : AbstractDeviceDetectorViewModel
{
    public CanDeviceDetectorViewModel(IServiceProvider serviceProvider) 
        : base(serviceProvider, GlobalConf.PHY_IFACE_TYPE.PHY_CAN)
    { }
}
