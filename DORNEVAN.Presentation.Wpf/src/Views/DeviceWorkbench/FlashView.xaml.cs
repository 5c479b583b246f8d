/*
 * Lets the user pick a firmware file and opens the flashing page that matches its type. A file
 * dialog, opened from the rich edit box's query event, starts in the current firmware's folder and
 * stores the chosen path in the shared working data set. Each value from the flash command is
 * routed by firmware type to a new STM32X or classic STM32 flashing view.
 */
using System;
using System.Reactive;
using System.Windows;
using DORNEVAN.Bussiness.Domain.DeviceInteraction.Flashing;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Flashing;
using DORNEVAN.Reactive;
using DORNEVAN.Reactive.Ui.Wpf;
using DORNEVAN.Common;
using DORNEVAN.Common.Platform.Win32;
using System.IO;
using Microsoft.Extensions.DependencyInjection;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Presentation.Wpf.Controls.FileDialog;
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.Views.DeviceWorkbench
{
    public partial class FlashView : ReactivePageView<FlashFirmwareViewModel>
    {
        private readonly IServiceProvider serviceProvider;
        /// <summary>
        /// Shared state that holds the current firmware path and provides the blurring scope used
        /// around the dialog.
        /// </summary>
        private readonly WorkingDataSet workingDataSet;

        public FlashView(IServiceProvider serviceProvider, FlashFirmwareViewModel viewModel) : base(viewModel)
        {
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
            var mainWindow = serviceProvider.GetRequiredService<IMainWindow>();
            workingDataSet = serviceProvider.GetService<WorkingDataSet>();

            InitializeComponent();

            ViewModel.FlashCommand
                     .Subscribe(model =>
                     {
                         // Only the STM32X and STM32 types are handled, and any other type leaves
                         // the page as it is. Each as cast gives null when the model is not of the
                         // matching class.
                         if (model.FirmwareType == FirmwareType.STM32X)
                         {
                             var vm = new FlashStmXViewModel(serviceProvider, model as XBinFirmwareModel);
                             // The view model is built here and captured by the view factory, so
                             // the new view binds to this instance.
                             mainWindow.SwitchToView(() => new FlashStmXView(serviceProvider, vm));
                         }
                         else if (model.FirmwareType == FirmwareType.STM32)
                         {
                             var vm = new FlashStmClassicViewModel(serviceProvider, model as ClassicFirmwareModel);
                             mainWindow.SwitchToView(() => new FlashStmClassicView(serviceProvider, vm));
                         }
                     })
                     .DisposeWithin(RegisterLongLifeSubscription);
        }

        private void RichEditTextBoxQueryRequested(ModernWpf.Controls.RichEditTextBox sender, RoutedEventArgs args)
        {
            string location = string.Empty;
            string initDir = string.Empty;

            // The dialog starts in the folder of the current firmware if that folder still exists,
            // e.g. C:\fw\a.bin gives C:\fw. A blank path or a missing folder leaves the start
            // folder empty.
            var currPath = workingDataSet.CurrentFirwarePath.Value;
            if (!string.IsNullOrWhiteSpace(currPath))
            {
                var dir = Path.GetDirectoryName(currPath);
                if (Directory.Exists(dir))
                {
                    initDir = dir;
                }
            }

            bool? dlgResult;
            // The blurring scope ends when the dialog closes, so the blur is removed before the
            // selection is applied.
            using (workingDataSet.ScopedUIBlurring())
            {
                var openFileDlg = new OpenFileDialog<Extensions.FirmwareDetailsExtension>(serviceProvider)
                {
                    Filter = AppBase.DeviceWorkbench.FlashSelectFirmwareFilter,
                    Multiselect = false,
                    Title = "Select Media file using a window",
                    FileDlgStartLocation = AddonWindowLocation.CenterParent,
                    FileDlgDefaultViewMode = FolderViewMode.List,
                    FileDlgOkCaption = "&Select",
                    FileDlgEnableOkBtn = false,
                    InitialDirectory = initDir
                };
                openFileDlg.SetPlaces("c:\\", (int)ShellPlaces.MyComputer, (int)ShellPlaces.Favorites, (int)ShellPlaces.Documents, (int)ShellPlaces.CommonDocuments);
                dlgResult = openFileDlg.ShowDialog();
                if (dlgResult == true)
                {
                    location = openFileDlg.FileName;
                }
            }

            // ShowDialog gives null or false when no file is chosen, and in that case the
            // previously selected firmware is kept.
            if (dlgResult == true)
            {
                workingDataSet.SetSelectedFirmware(location);
            }
        }
    }
}
