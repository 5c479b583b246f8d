/*
 * Window base class that takes a required view model, uses it as DataContext and exposes it
 * through IReactiveView. It keeps no subscription groups. On Unloaded it disposes the view model
 * once and unsubscribes its handler.
 */
using System;
using System.Windows;

namespace DORNEVAN.Reactive.Ui.Wpf
{
	public class ReactiveWindow<TViewModel> : Window, IReactiveView<TViewModel>
		where TViewModel : ObservableViewModel
	{
		public new TViewModel ViewModel { get; }
		object IReactiveView.ViewModel => ViewModel;

		public bool IsDisposed { get; private set; }

		public ReactiveWindow(TViewModel viewModel)
		{
			ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			DataContext = ViewModel;
			Unloaded += ReactiveWindow_Unloaded;
		}

		private void Dispose()
		{
			if (IsDisposed)
				return;

			ViewModel.Dispose();
			IsDisposed = true;
		}

		static void ReactiveWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			var view = sender as ReactiveWindow<TViewModel>;

			view.Dispose();
			view.Unloaded -= ReactiveWindow_Unloaded;

		}
	}
}
