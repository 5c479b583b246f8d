/*
 * Code-behind for the BLE detector page. After the XAML loads, it subscribes to the view model's
 * connect request. Each request resolves the main window from the service provider and switches it
 * to the device workbench's default workspace, with null as the second argument.
 */
using System;
using System.Windows.Controls;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Ble;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceDetection;

public partial class BleDeviceDetectorView : ReactivePageView<BleDeviceDetectorViewModel>
{
    public BleDeviceDetectorView(
		IServiceProvider serviceProvider,
		BleDeviceDetectorViewModel viewModel
		)
		: base(viewModel)
	{
		this.InitializeComponent();

        this.ViewModel!
			.ConnectoToDeviceRequested
			.Subscribe(
				 cmd =>
				 {
					 // The main window is looked up on every request rather than stored. The `!`
					 // assumes one is registered; if it is not, the call below throws a
					 // NullReferenceException.
					 var mainWindow = serviceProvider.GetService<IMainWindow>();
                     
						mainWindow!
							.SwitchToDeviceWorkbench(
								 DeviceWorkbenchWorkspace.Default,
								 null
								 );
					}
				);
    }
}
