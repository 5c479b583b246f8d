/*
 * Hosts the application's single navigation frame and exposes it to view models. Pages are
 * resolved from the service provider and navigated to on the UI thread, and a navigation can push
 * a go-back delegate that GoBack later pops. Every public entry point checks the dispatcher and,
 * off the UI thread, re-invokes itself synchronously there. The window also adapts the navigation
 * pane and title bar to its width, and shows or clears a message box overlay while counting blur
 * references in the shared WorkingDataSet. It raises NotifyStatusChanged when Windows reports a
 * device arrival or removal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Navigation;
using System.Windows.Shell;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;
using DORNEVAN.Driver.ComPort;
using DORNEVAN.Presentation.Wpf.ViewModels;
using DORNEVAN.Reactive.Ui.Wpf;
using ModernWpf;
using ModernWpf.Controls;
using ModernWpf.Controls.Primitives;
using ModernWpf.Media.Animation;
using Microsoft.Extensions.DependencyInjection;
using JetBrains.Annotations;

namespace DORNEVAN.Presentation.Wpf;

public partial class MainWindow : ReactiveWindow<MainWindowViewModel>, IMainWindow, IExternalSerialPortChangedNotifier
{
  private readonly IServiceProvider serviceProvider;
  private readonly ModernWpf.Media.Animation.NavigationTransitionInfo navigationInfo;
  /// <summary>
  /// Holds go-back delegates in navigation order; only navigations given a delegate add one, and
  /// GoBack consumes them last in, first out.
  /// </summary>
  private readonly Stack<GoBackDelegate> backHistory;
  private readonly WorkingDataSet workingDataSet;
  /// <summary>
  /// These are the Win32 device change message and its arrival and remove-complete event codes,
  /// which WndProc compares against.
  /// </summary>
  private static readonly int WM_DEVICECHANGE = 537;
  private static readonly int DBT_DEVICEARRIVAL = 32768;
  private static readonly int DBT_DEVICEREMOVECOMPLETE = 32772;
  [UsedImplicitly]
  public event SyncEventHandler<IExternalSerialPortChangedNotifier>? NotifyStatusChanged;
  public TaskbarItemInfo TaskBar => this.GlobalTaskBarItemInfo;
  
  public MainWindow(IServiceProvider serviceProvider, MainWindowViewModel viewModel)
    : base(viewModel)
  {
    this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof (serviceProvider));
    this.navigationInfo = new DrillInNavigationTransitionInfo();
    this.backHistory = new Stack<GoBackDelegate>();
    this.workingDataSet = serviceProvider.GetService<WorkingDataSet>();

    this.InitializeComponent();

    // Wraps SizeChanged in an observable so that only width changes reach the handler; height-only
    // resizes are filtered out.
    Observable
      .Create<SizeChangedEventArgs>(obs =>
      {
        SizeChangedEventHandler handler = (_, ev) => obs.OnNext(ev);
        this.SizeChanged += handler;
        return Disposable.Create(() => this.SizeChanged -= handler);
      })
      .Where(e => e.WidthChanged)
      .Subscribe(e =>
      {
        // The width is truncated before the thresholds are applied. For example, 599.8 becomes
        // 599, giving Top with the title bar not extended; 700 gives LeftCompact with it extended;
        // 900 gives Auto.
        var width = (int) e.NewSize.Width;
        this.workingDataSet.NavigatePaneStatus.Value = width switch 
        {
          < 600 => NavigationViewPaneDisplayMode.Top,
          < 845 => NavigationViewPaneDisplayMode.LeftCompact,
          _ => NavigationViewPaneDisplayMode.Auto
        };

        TitleBar.SetExtendViewIntoTitleBar(this, width >= 600); 
      });

    // Device detection opens as the first page with no back delegate, so GoBack does nothing until
    // a later navigation pushes one.
    this.SwitchToDeviceDetection(null);
  }
  public void ProcessOnUiDispatcher(Action<TaskbarItemInfo> action)
  {
    // Off the UI thread, this re-enters through Dispatcher.Invoke, which blocks the caller until
    // the action has run on the UI thread.
    if (this.Dispatcher.CheckAccess())
      action(this.GlobalTaskBarItemInfo);
    else
      this.Dispatcher.Invoke((Action) (() => this.ProcessOnUiDispatcher(action)));
  }
  
  public void SwitchToView<TView>(Func<TView> view, GoBackDelegate? backDelegate = null)
    => this.SwitchToSpecificView(view, null, backDelegate);

  public void SwitchToDeviceDetection(GoBackDelegate? backDelegate = null)
    => this.SwitchToSpecificView(() => this.serviceProvider.GetRequiredService<Views.DeviceDetectionView>(), null, backDelegate);

  /// <summary>
  /// The workspace goes to the workbench page as the navigation's extra data.
  /// </summary>
  public void SwitchToDeviceWorkbench(Views.DeviceWorkbenchWorkspace workspace, GoBackDelegate? backDelegate = null)
    => this.SwitchToSpecificView(() => this.serviceProvider.GetRequiredService<Views.DeviceWorkbenchView>(), workspace, backDelegate);
  
  public void SwitchToMessageBox<TView>(Func<TView> view)
  {
    if (Equals(view, null)) 
      throw new ArgumentNullException(nameof(view));
    
    if (this.Dispatcher.CheckAccess())
    {
      // Each shown message box adds one blur reference and CloseMessageBox removes one, keeping
      // the count balanced across a show and close.
      this.workingDataSet.AddUIBlurringReference();
      WindowHelper.SetMessageBoxContents(this, view());
    }
    else
      this.Dispatcher.Invoke(new Action(() => this.SwitchToMessageBox(view)));
  }

  public void CloseMessageBox()
  {
    if (this.Dispatcher.CheckAccess())
    {
      WindowHelper.SetMessageBoxContents(this, null);
      this.workingDataSet.RemoveUIBlurringReference();
    }
    else
      this.Dispatcher.Invoke((Action) (CloseMessageBox));
  }

  public void GoBack()
  {
    if (this.Dispatcher.CheckAccess())
    {
      // With an empty history this is a no-op; otherwise the latest delegate is removed and called
      // with this window, and the delegate decides where to go.
      if(this.backHistory.Count>0)
        this.backHistory.Pop()(this);
    }
    else
      this.Dispatcher.Invoke(new Action(GoBack));
  }

  protected override void OnSourceInitialized(EventArgs e)
  {
    // The window handle exists only from this point, so the device message hook is attached here;
    // a source that is not an HwndSource skips it.
    base.OnSourceInitialized(e);
    (PresentationSource.FromVisual(this) as HwndSource)?.AddHook(WndProc);
  }
  
  private void SwitchToSpecificView<TView>(Func<TView> view, object? arg, GoBackDelegate? backDelegate)
  {
    if (this.Dispatcher.CheckAccess())
    {
      if (backDelegate != null)
        this.backHistory.Push(backDelegate);

      // The view factory runs here on the UI thread, and arg reaches the page as navigation extra
      // data, such as the workbench workspace.
      this.PART_NavigatingMainWindow.Navigate(view(), arg, this.navigationInfo);
    }
    else
      this.Dispatcher.Invoke(new Action(() => this.SwitchToSpecificView(view, arg, backDelegate)));
  }
  
  private void NavigatingMainWindow_Navigating(object sender, NavigatingCancelEventArgs ev)
  {
    // Trims the frame journal on each new navigation, so going back runs through backHistory
    // rather than the frame's own entries.
    if (ev.NavigationMode == NavigationMode.New)
      this.PART_NavigatingMainWindow.RemoveBackEntry();
  }
  
  private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
  {
    if (msg == WM_DEVICECHANGE)
    {
      var wmDevDetected = wParam.ToInt32();
      if (wmDevDetected == DBT_DEVICEARRIVAL || wmDevDetected == DBT_DEVICEREMOVECOMPLETE)
        this.NotifyStatusChanged?.Invoke(this);
    }

    // Leaves handled unset and returns zero, so device change messages still get normal
    // processing.
    return IntPtr.Zero;
  }
}
