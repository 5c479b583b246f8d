/*
 * Exposes the device-detection page's pane flag, interface types and service-site command by
 * passing through members owned by the shared WorkingDataSet. Writes to the two-way properties
 * land in that shared object. The view model keeps no other state, and a null data set is rejected
 * at construction.
 */
using System;
using System.Reactive;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;
using DORNEVAN.Reactive.Ui.Input;
using Author.GlobalConf;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection
{
    public class DeviceDetectionViewModel : ObservableViewModel
    {
        private readonly WorkingDataSet workingDataSet;

        public DeviceDetectionViewModel(WorkingDataSet workingDataSet)
        {
            this.workingDataSet = workingDataSet ?? throw new ArgumentNullException(nameof(workingDataSet));
        }

        public IObservableTwoWayProperty<bool> OpenLeftPane => workingDataSet.OpenLeftPaneOnAllPages;

        public IObservableOneWayProperty<PHY_IFACE_TYPE> DefaultDeviceType => workingDataSet.DefaultInterfaceType;

        public IObservableTwoWayProperty<PHY_IFACE_TYPE> CurrentDeviceType => workingDataSet.CurrentInterfaceType;

        public IObservableOneWayProperty<bool> NavigateServiceSiteAvailable => workingDataSet.NavigateServiceSiteAvailable;

        public IAsyncRelayCommand<Unit, Uri> NavigateServiceSiteCommand => workingDataSet.NavigateServiceSiteCommand;
    }
}
