using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using DORNEVAN.Common;

namespace DORNEVAN.Presentation.Wpf.Views.Help;

/// <summary>
/// Interaction logic for KeyCalculationHelp.xaml
/// </summary>
[PublicAPI]
[SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
public partial class KeyCalculationHelp : DORNEVAN.Reactive.Ui.Wpf.ReactiveBindlessPageView
{
    private readonly IMainWindow mainWindow;

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="mainWindow"></param>
    public KeyCalculationHelp(IMainWindow mainWindow)
    {
        // Fail in the constructor so a missing window shows up at creation and not on the first
        // back click.
        this.mainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
        
        InitializeComponent();
    }

    private void AppBarBackButtonClick(object sender, RoutedEventArgs e)
    {
        // Back always returns to the calculation workspace of the device workbench.
        mainWindow.SwitchToDeviceWorkbench(DeviceWorkbenchWorkspace.Calculate, null);
    }
}
