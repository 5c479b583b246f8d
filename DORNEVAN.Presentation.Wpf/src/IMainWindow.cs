/*
 * Navigation contract for the main window. It switches to device detection, a workbench workspace
 * or any view built by a factory, shows and closes a message box view, and goes back. A
 * GoBackDelegate receives the window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Shell;
using DORNEVAN.Presentation.Wpf.Views;

namespace DORNEVAN.Presentation.Wpf;

public delegate void GoBackDelegate(IMainWindow mainWindow);

public interface IMainWindow
{
    void ProcessOnUiDispatcher(Action<TaskbarItemInfo> action);

    void SwitchToDeviceDetection(GoBackDelegate? backDelegate = null);

    void SwitchToDeviceWorkbench(DeviceWorkbenchWorkspace workspace, GoBackDelegate? backDelegate = null);

    void SwitchToView<TView>(Func<TView> view, GoBackDelegate backDelegate = null!);

    void SwitchToMessageBox<TView>(Func<TView> view);

    void CloseMessageBox();

    void GoBack();
}
