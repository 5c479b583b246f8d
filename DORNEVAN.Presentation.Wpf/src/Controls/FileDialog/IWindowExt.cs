/*
 * Contracts between a file dialog and an add-on control. IFileDlgExt raises events for file name,
 * folder and filter index changes and exposes the dialog's start location, OK caption and button
 * state, fixed size and view mode. IWindowExt is the set-only side an add-on receives these
 * through.
 */
using System;
using System.Windows.Interop;
using DORNEVAN.Common.Platform.Win32;

namespace DORNEVAN.Presentation.Wpf.Controls.FileDialog;

public interface IFileDlgExt : IWin32Window
{
    event PathChangedEventHandler EventFileNameChanged;

    event PathChangedEventHandler EventFolderNameChanged;

    event FilterChangedEventHandler EventFilterChanged;

    AddonWindowLocation FileDlgStartLocation { get; set; }

    string FileDlgOkCaption { get; set; }

    bool FileDlgEnableOkBtn { get; set; }

    bool FixedSize { set; }

    FolderViewMode FileDlgDefaultViewMode { get; set; }
}

public delegate void PathChangedEventHandler(IFileDlgExt sender, string filePath);

public delegate void FilterChangedEventHandler(IFileDlgExt sender, int index);

public interface IWindowExt
{
    HwndSource Source { set; }

    IFileDlgExt ParentDlg { set; }

    IServiceProvider ServiceProvider { set; }
}
