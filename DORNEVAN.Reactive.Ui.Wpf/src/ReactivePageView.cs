/*
 * Defines a view contract that exposes its view model, and a page base class that takes a required
 * view model as its DataContext and forwards navigation to it. Navigating to the page calls
 * ViewModel.ViewAppeared, then OnViewAppeared with the navigation's ExtraData. Navigating away
 * calls ViewModel.ViewDisappeared, then OnViewDisappeared, then clears the short-life
 * subscriptions. On Unloaded the page disposes both subscription groups and then the view model,
 * once.
 */
using DORNEVAN.Reactive.Disposables;
using System;

namespace DORNEVAN.Reactive.Ui.Wpf
{
	public interface IReactiveView
	{
		object ViewModel { get; }
	}

	public interface IReactiveView<TViewModel> : IReactiveView
	{
		new TViewModel ViewModel { get; }
	}

	public class ReactivePageView<TViewModel> : ModernWpf.Controls.Page, IReactiveView<TViewModel>
		where TViewModel : ObservableViewModel
	{
		public new TViewModel ViewModel { get; }
		/// <summary>
		/// The explicit implementation lets non-generic callers of IReactiveView read the same
		/// typed view model as object.
		/// </summary>
		object IReactiveView.ViewModel => ViewModel;

		public bool IsDisposed { get; private set; }


		private readonly ReverseCompositeDisposable longLifeDisposables;
		private readonly ReverseCompositeDisposable shortLifeDisposables;

		public ReactivePageView(TViewModel viewModel)
		{
			ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
			shortLifeDisposables = new ReverseCompositeDisposable();
			longLifeDisposables = new ReverseCompositeDisposable();
			DataContext = ViewModel;
			Unloaded += ReactiveView_Unloaded;
		}
		protected void RegisterLongLifeSubscription(IDisposable disposable)
		{
			longLifeDisposables.Add(disposable);
		}

		protected void RegisterShortLifeSubscription(IDisposable disposable)
		{
			shortLifeDisposables.Add(disposable);
		}

		protected virtual void OnViewAppeared(object? extraData)
		{

		}

		protected virtual void OnViewDisappeared()
		{

		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			ViewAppearedEvent(e.ExtraData);
		}

		protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
		{
			ViewDisappearedEvent();
		}

		private void ViewAppearedEvent(object? extraData)
		{
			// Unlike ReactiveBindlessPageView, appearing does not clear short-life subscriptions.
			// They are cleared only when the page disappears.
			ViewModel.ViewAppeared();
			OnViewAppeared(extraData);
		}

		private void ViewDisappearedEvent()
		{
			ViewModel.ViewDisappeared();
			OnViewDisappeared();
			shortLifeDisposables.Clear();
		}

		private void Dispose()
		{
			if (IsDisposed)
				return;

			shortLifeDisposables.Dispose();
			longLifeDisposables.Dispose();
			ViewModel.Dispose();
			IsDisposed = true;
		}

		static void ReactiveView_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
			var view = sender as ReactivePageView<TViewModel>;

			view.Dispose();
			view.Unloaded -= ReactiveView_Unloaded;

		}
	}
}
