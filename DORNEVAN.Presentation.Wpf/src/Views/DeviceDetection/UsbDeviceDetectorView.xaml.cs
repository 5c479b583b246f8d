/*
 * Code-behind for the USB detector page. It subscribes to the view model's connect request and, on
 * each request, switches the main window resolved from the service provider to the device
 * workbench's default workspace.
 */
using System;
using System.Windows.Controls;
using DORNEVAN.I18N;
using DORNEVAN.Presentation.Wpf.Controls;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceDetection.Usb;
using DORNEVAN.Reactive.Ui.Wpf;
using Microsoft.Extensions.DependencyInjection;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceDetection;

public partial class UsbDeviceDetectorView : ReactivePageView<UsbDeviceDetectorViewModel>
{
    public UsbDeviceDetectorView(
		IServiceProvider serviceProvider,
		UsbDeviceDetectorViewModel viewModel
		)
		: base(viewModel)
	{
		this.InitializeComponent();

        this.ViewModel!
			.ConnectoToDeviceRequested
			.Subscribe(
				 cmd =>
				 {
					 // The main window is resolved per request. If none is registered, the `!`
					 // below turns a null result into a NullReferenceException.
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
