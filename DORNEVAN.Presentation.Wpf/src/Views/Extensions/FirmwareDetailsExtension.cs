using System;
using System.IO;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using DORNEVAN.Bussiness;
using DORNEVAN.Bussiness.Api.Firmware;
using DORNEVAN.Bussiness.Domain.Firmware;
using DORNEVAN.Common.Async;
using DORNEVAN.Mediator;
using DORNEVAN.Presentation.Wpf.Controls.FileDialog;

using IglaLib;

using Microsoft.Extensions.DependencyInjection;

using ModernWpf.Media.Animation.Transitions;

namespace DORNEVAN.Presentation.Wpf.Views.Extensions;

/// <summary>
/// Interaction logic for FirmwareDetailsExtension.xaml
/// </summary>
public partial class FirmwareDetailsExtension : ControlAddOnBase
{
    /// <summary>
    /// ctor
    /// </summary>
    public FirmwareDetailsExtension()
    {
        InitializeComponent();

        // Puts the panel into its empty state before the dialog raises any selection event.
        this.Reset();

        this.Loaded += WindowLoaded;

        DataContext = this;
    }

    private void WindowLoaded(object sender, RoutedEventArgs e)
    {
        // Detach first so the dialog handlers are attached only once even if Loaded fires again.
        this.Loaded -= WindowLoaded;

        // ParentDlg is used only here, once loaded, and not in the constructor.
        this.ParentDlg.EventFileNameChanged   += ParentDlgEventFileNameChanged;
        this.ParentDlg.EventFolderNameChanged += ParentDlgEventFolderNameChanged;
        this.ParentDlg.EventFilterChanged     += ParentDlgEventFilterChanged;
    }

    private void ParentDlgEventFileNameChanged(IFileDlgExt sender, string filePath)
    {
        // The stored path is read later by the background query, so it has to be set before
        // scheduling.
        this.lastSelectedFirmware = filePath;
        this.FileName.Text        = Path.GetFileNameWithoutExtension(this.lastSelectedFirmware);

        // For an unsupported extension the old details are hidden and no query runs, but the file
        // name still shows.
        if (!IsValidExtension(filePath))
        {
            ResetDetails();
            return;
        }

        // The panel is blurred and the spinner shown while the requirements check runs in the
        // background.
        Transitions.SetBlur(this.MainGrid, fadeInBlur);
        // The ring takes the control's own visibility, so it stays hidden when the panel itself is
        // hidden.
        this.ProgressRing.Visibility = this.Visibility;
        
        // The firmware check runs on a background scheduler so the dialog stays responsive.
        Scheduler.ScheduleAsync(TaskEx.BackgroundReactiveScheduler, RunQueryFirmwareDetails);
    }

    private void ParentDlgEventFolderNameChanged(IFileDlgExt sender, string filePath)
    {
        // Changing folder or filter drops the current selection and its details.
        this.Reset();
    }

    private void ParentDlgEventFilterChanged(IFileDlgExt sender, int index)
    {
        this.Reset();
    }

    private void Reset()
    {
        // A placeholder text is shown in place of an empty name until a file is picked.
        this.lastSelectedFirmware = "(not set)";
        this.FileName.Text        = this.lastSelectedFirmware;
        this.ProgressRing.Visibility = Visibility.Hidden;

        ResetDetails();
    }

    private void ResetDetails()
    {
        this.SupportedDeviceType.Visibility =
            this.FirmwareVersion.Visibility =
                this.MinimalFlasherVersion.Visibility =
                    this.MinimalRadioVersion.Visibility =
                        this.DescriptorName.Visibility = Visibility.Hidden;
    }

    private void ShowDetails()
    {
        this.SupportedDeviceType.Visibility =
            this.FirmwareVersion.Visibility =
                this.MinimalFlasherVersion.Visibility =
                    this.MinimalRadioVersion.Visibility =
                        this.DescriptorName.Visibility = Visibility.Visible;
    }

    /// <summary>
    /// A file is accepted if its extension matches any of the three supported firmware kinds.
    /// </summary>
    private static bool IsValidExtension(string file)
    {
        var extension = Path.GetExtension(file);
        var isXFile = extension.IsXBinFileType();
        var isClassicFile = extension.IsClassicFileType();
        var isUnencryptedFile = extension.IsUnencryptedFileType();

        return isXFile || isClassicFile || isUnencryptedFile;
    }

    private async Task RunQueryFirmwareDetails(IScheduler scheduler, CancellationToken cancellationToken)
    {
        // The path is read when this runs, so a newer selection made in between is the one
        // checked.
        var firmwareRequirementsResult = await ServiceProvider.GetService<MediatorService>().CheckFirmwareRequirementsAsync(lastSelectedFirmware, cancellationToken);

        // Controls can be changed only on the UI thread, so the result is marshalled back to it.
        TaskEx.MainThreadScheduler.Schedule(() =>
        {
            CheckFirmwareModel model = (CheckFirmwareModel)firmwareRequirementsResult.Model;
            // Device type is shown by its advertised name, not its raw value.
            SupportedDeviceTypeText.Text = DeviceTypeRoutine.AdvertisingName(model.FirmwareType);
            FirmwareVersionText.Text = model.FirmwareVersion;
            MinimalFlasherVersionText.Text = model.MinSupportedFlasher.ToString();
            MinimalRadioVersionText.Text = model.NRFMinVersion.ToString();
            DescriptorNameText.Text = model.Descriptor;

            this.ProgressRing.Visibility = Visibility.Hidden;
            // Removes the blur set when the query started, going from 5 back to 0 over 150.
            Transitions.SetBlur(this.MainGrid, fadeOutBlur);
            ShowDetails();
        });
    }

    /// <summary>
    /// Blur used while loading: from 0 to 5 over 150, undone by fadeOutBlur.
    /// </summary>
    private static readonly IBlurParams fadeInBlur = new BlurParams
    {
        From = 0,
        To = 5,
        Duration = 150,
        TransitionOn = TransitionOn.PointerDown
    };

    private static readonly IBlurParams fadeOutBlur = new BlurParams
    {
        From = 5,
        To = 0,
        Duration = 150,
        TransitionOn = TransitionOn.PointerDown
    };

    private string lastSelectedFirmware;
}
