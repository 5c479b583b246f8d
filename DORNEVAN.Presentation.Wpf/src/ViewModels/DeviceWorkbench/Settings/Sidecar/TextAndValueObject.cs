/*
 * A list entry that pairs a value with its display text, each exposed as a one-way property
 * proxied from an observable through PropertyFactory. The constructors accept either fixed values
 * or observables. When no text is given, the text is each value's ToString.
 */
using System;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class TextAndValueObject<TValue> : ITextAndValueObject<TValue> where TValue : struct
	{
		public IObservableOneWayProperty<TValue>Value { get; }

		public IObservableOneWayProperty<string>Text { get; }

		public TextAndValueObject(IObservable<TValue>value, IObservable<string>text)
		{
			Value = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(value);
			Text = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(text);
		}

		/// <summary>
		/// Observable.Return emits the fixed value once and then completes.
		/// </summary>
		public TextAndValueObject(TValue value, IObservable<string>text) : this(System.Reactive.Linq.Observable.Return(value), text)
		{
		}

		public TextAndValueObject(IObservable<TValue>value) : this(value, System.Reactive.Linq.Observable.Select(value, e => e.ToString()))
		{
		}

		public TextAndValueObject(TValue value) : this(System.Reactive.Linq.Observable.Return(value))
		{
		}

		/// <summary>
		/// Returns the current text, so a control that displays the object itself shows its label.
		/// </summary>
		public override string ToString()
		{
			return Text.Value;
		}
	}
}
