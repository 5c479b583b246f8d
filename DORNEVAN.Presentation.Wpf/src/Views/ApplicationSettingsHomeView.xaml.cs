/*
 * A settings page that applies the view model's accent color, theme and language to the running
 * application as each value arrives, and returns to the previous page through the main window.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using DORNEVAN.Presentation.Wpf.ViewModels.ApplicationSettings;
using DORNEVAN.Common.Async;
using DORNEVAN.Reactive.Ui.Wpf;
using DORNEVAN.Common;
using DORNEVAN.I18N;
using ModernWpf;

namespace DORNEVAN.Presentation.Wpf.Views;

public partial class ApplicationSettingsHomeView : ReactivePageView<ApplicationSettingsHomeViewModel>
{
  private readonly IMainWindow mainWindow;
  
  public ApplicationSettingsHomeView(IMainWindow mainWindow, ApplicationSettingsHomeViewModel viewModel)
    : base(viewModel)
  {
    this.mainWindow = mainWindow ?? throw new ArgumentNullException(nameof(mainWindow));
    
    this.InitializeComponent();

    // Each stream is observed on the main thread context before touching ThemeManager or the
    // culture, and each subscription is disposed through the view's long-life registration.
    this.ViewModel.CurrentColor.ObserveOn(TaskEx.MainThreadContext).Subscribe(e => ThemeManager.Current.AccentColor = e).DisposeWithin(this.RegisterLongLifeSubscription);
    this.ViewModel.CurrentApplicationTheme.ObserveOn(TaskEx.MainThreadContext).Subscribe(e => ThemeManager.Current.ApplicationTheme = e).DisposeWithin(this.RegisterLongLifeSubscription);
    this.ViewModel.CurrentLanguage.ObserveOn(TaskEx.MainThreadContext).Subscribe(CultureService.SetCurrentCulture).DisposeWithin(this.RegisterLongLifeSubscription);
  }
  
  /// <summary>
  /// Calls the main window's GoBack, which pops the most recently pushed back delegate; with an
  /// empty history the click does nothing.
  /// </summary>
  private void AppBarBackButtonClick(object sender, RoutedEventArgs e) => this.mainWindow.GoBack();
}
