// Stand-in for the open-file dialog with an add-on panel of a custom file dialog library (outside
// code, not served here): only what FlashView uses. It is Microsoft.Win32.OpenFileDialog with the
// add-on shown in a window beside it. The native dialog reports no selection before OK, so the first
// OK on a file shows that file in the add-on (EventFileNameChanged) and keeps the dialog open; OK
// again on the same file accepts it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace DORNEVAN.Presentation.Wpf.Controls.FileDialog;

/// <summary>Where the add-on window opens.</summary>
public enum AddonWindowLocation
{
    CenterParent,
}

/// <summary>The view the folder list opens in; the native dialog keeps its own.</summary>
public enum FolderViewMode
{
    List,
}

/// <summary>Shell folders offered among the dialog's places.</summary>
public enum ShellPlaces
{
    MyComputer,
    Favorites,
    Documents,
    CommonDocuments,
}

public class OpenFileDialog<T> : IFileDlgExt where T : ContentControl, IWindowExt, new()
{
    private static readonly Dictionary<ShellPlaces, Guid> knownFolders = new()
    {
        [ShellPlaces.MyComputer] = new Guid("0AC0837C-BBF8-452A-850D-79D08E667CA7"),
        [ShellPlaces.Favorites] = new Guid("1777F761-68AD-4D8A-87BD-30B759FA33DD"),
        [ShellPlaces.Documents] = new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7"),
        [ShellPlaces.CommonDocuments] = new Guid("ED4824AF-DCE4-45A8-81E2-FC7965083634"),
    };

    private readonly IServiceProvider serviceProvider;
    private readonly Microsoft.Win32.OpenFileDialog dialog = new();
    private Window? addonWindow;
    private string? shownFile;

    public OpenFileDialog(IServiceProvider serviceProvider)
    {
        this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
    }

    public event PathChangedEventHandler? EventFileNameChanged;

    /// <summary>Never raised: the native dialog does not report folder changes.</summary>
    public event PathChangedEventHandler? EventFolderNameChanged;

    /// <summary>Never raised: the native dialog does not report filter changes.</summary>
    public event FilterChangedEventHandler? EventFilterChanged;

    public string Filter { get => dialog.Filter; set => dialog.Filter = value; }

    public bool Multiselect { get => dialog.Multiselect; set => dialog.Multiselect = value; }

    public string Title { get => dialog.Title; set => dialog.Title = value; }

    public string InitialDirectory { get => dialog.InitialDirectory; set => dialog.InitialDirectory = value; }

    public string FileName => dialog.FileName;

    public AddonWindowLocation FileDlgStartLocation { get; set; }

    /// <summary>The native dialog keeps its own button caption.</summary>
    public string FileDlgOkCaption { get; set; } = string.Empty;

    public bool FileDlgEnableOkBtn { get; set; }

    public bool FixedSize { set { } }

    public FolderViewMode FileDlgDefaultViewMode { get; set; }

    public IntPtr Handle => addonWindow == null ? IntPtr.Zero : new WindowInteropHelper(addonWindow).Handle;

    /// <summary>Each place is a folder path or a (int)ShellPlaces value.</summary>
    public void SetPlaces(params object[] places)
    {
        foreach (var place in places)
        {
            if (place is string path)
                dialog.CustomPlaces.Add(new Microsoft.Win32.FileDialogCustomPlace(path));
            else if (place is int shellPlace && knownFolders.TryGetValue((ShellPlaces)shellPlace, out var folder))
                dialog.CustomPlaces.Add(new Microsoft.Win32.FileDialogCustomPlace(folder));
        }
    }

    public bool? ShowDialog()
    {
        var owner = Application.Current?.MainWindow;
        var addon = new T { ParentDlg = this, ServiceProvider = serviceProvider };
        addonWindow = new Window
        {
            Content = addon,
            Title = dialog.Title,
            SizeToContent = SizeToContent.WidthAndHeight,
            ShowInTaskbar = false,
            ShowActivated = false,
            Owner = owner,
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
        };
        addonWindow.SourceInitialized += (_, _) => addon.Source = HwndSource.FromHwnd(Handle);
        dialog.FileOk += OnFileOk;
        try
        {
            addonWindow.Show();
            return owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
        }
        finally
        {
            dialog.FileOk -= OnFileOk;
            addonWindow.Close();
            addonWindow = null;
        }
    }

    private void OnFileOk(object? sender, CancelEventArgs e)
    {
        if (string.Equals(shownFile, dialog.FileName, StringComparison.OrdinalIgnoreCase))
            return;

        shownFile = dialog.FileName;
        e.Cancel = true;
        EventFileNameChanged?.Invoke(this, shownFile);
    }
}
