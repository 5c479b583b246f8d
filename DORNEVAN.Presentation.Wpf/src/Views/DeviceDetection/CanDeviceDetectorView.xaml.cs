/*
 * Code-behind for the CAN detector page. It works like the BLE and USB pages: each connect request
 * from the view model resolves the main window through the service provider and opens the device
 * workbench in its default workspace.
 */
using System;
using System.Windows.Controls;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Can;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceDetection;

public partial class CanDeviceDetectorView : ReactivePageView<CanDeviceDetectorViewModel>
{
    public CanDeviceDetectorView(
		IServiceProvider serviceProvider,
		CanDeviceDetectorViewModel viewModel
		)
		: base(viewModel)
	{
		this.InitializeComponent();

        this.ViewModel!
			.ConnectoToDeviceRequested
			.Subscribe(
				 cmd =>
				 {
					 // The lookup happens when a request arrives, not at construction. An
					 // unregistered IMainWindow gives null, and the `!` call below then throws.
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
