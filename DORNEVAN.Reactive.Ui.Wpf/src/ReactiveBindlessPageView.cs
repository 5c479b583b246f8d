/*
 * Page base class that is its own DataContext and manages two groups of subscriptions. Short-life
 * subscriptions are cleared each time the page is navigated to, and again after OnViewDisappeared
 * runs when it is navigated away from. Long-life subscriptions survive navigation. When the page
 * unloads, both groups are disposed once and the handler detaches itself.
 */
using System;
using System.Reactive.Disposables;
using System.Windows;

namespace DORNEVAN.Reactive.Ui.Wpf
{
	public class ReactiveBindlessPageView : ModernWpf.Controls.Page
	{
		public bool IsDisposed { get; private set; }

		private readonly CompositeDisposable shortLifeDisposables;
		private readonly CompositeDisposable longLifeDisposables;

		public ReactiveBindlessPageView()
		{
			shortLifeDisposables = new CompositeDisposable();
			longLifeDisposables = new CompositeDisposable();
			DataContext = this; ;
			Unloaded += ReactiveView_Unloaded;
		}

		protected void RegisterLongLifeSubscription(IDisposable disposable)
		{
			if (disposable == null)
				throw new ArgumentNullException("disposable");

			longLifeDisposables.Add(disposable);
		}

		protected void RegisterShortLifeSubscription(IDisposable disposable)
		{
			if (disposable == null)
				throw new ArgumentNullException("disposable");

			shortLifeDisposables.Add(disposable);
		}

		protected virtual void OnViewAppeared()
		{

		}

		protected virtual void OnViewDisappeared()
		{

		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			ViewAppearedEvent();
		}

		protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
		{
			ViewDisappearedEvent();
		}

		private void ViewAppearedEvent()
		{
			// Clearing before OnViewAppeared drops any short-life subscriptions left from an
			// earlier visit, so subclasses can register them again in OnViewAppeared.
			shortLifeDisposables.Clear();
			OnViewAppeared();
		}

		private void ViewDisappearedEvent()
		{
			OnViewDisappeared();
			shortLifeDisposables.Clear();
		}

		private void Dispose()
		{
			// Makes a repeated call a no-op, so the groups are not disposed twice.
			if (IsDisposed)
				return;

			shortLifeDisposables.Dispose();
			longLifeDisposables.Dispose();
			IsDisposed = true;
		}

		static void ReactiveView_Unloaded(object sender, RoutedEventArgs e)
		{
			var view = sender as ReactiveBindlessPageView;

			view.Dispose();
			view.Unloaded -= ReactiveView_Unloaded;

		}
	}
}
