/*
 * Base WPF user control for file dialog add-ons. Its IWindowExt setters store the HwndSource,
 * parent dialog and service provider it receives.
 */
using System.Windows.Controls;
using System;
using System.Windows.Interop;

namespace DORNEVAN.Presentation.Wpf.Controls.FileDialog;

public class ControlAddOnBase : UserControl, IWindowExt
{
    private HwndSource source;
    private IFileDlgExt parentDlg;

    public HwndSource Source { set => source = value; }

    public IFileDlgExt ParentDlg { get => parentDlg; set => parentDlg = value; }

    public IServiceProvider ServiceProvider { get; set; } = default!;
}
