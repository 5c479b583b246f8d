/*
 * Works like the single-type entry, but the source is an enum TActialValue, and Value reports each
 * item as TValue. Text defaults to the enum's ToString, which gives the member name.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using DORNEVAN.Reactive.Ui;
using DORNEVAN.Reactive.Ui.ComponentModel;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class TextAndValueObject<TValue, TActialValue> : ITextAndValueObject<TValue> where TValue : struct where TActialValue : Enum
	{
		public IObservableOneWayProperty<TValue>Value { get; }

		public IObservableOneWayProperty<string>Text { get; }

		public TextAndValueObject(IObservable<TActialValue>value, IObservable<string>text)
		{
			// Unsafe.As reinterprets the enum's bytes as TValue without any conversion, so TValue
			// is expected to match the enum's underlying type. For example, an enum declared with
			// byte as its underlying type should be read as byte.
			Value = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(value.Select(e => Unsafe.As<TActialValue, TValue>(ref e)));
			Text = PropertyFactory.CreateProxyOneWayPropertyNotifyOnMain(text);
		}

		public TextAndValueObject(TActialValue value, IObservable<string>text) : this(System.Reactive.Linq.Observable.Return(value), text)
		{
		}

		public TextAndValueObject(TActialValue value) : this(System.Reactive.Linq.Observable.Return(value))
		{
		}

		public TextAndValueObject(IObservable<TActialValue>value) : this(value, value.Select(e => e.ToString()))
		{
		}

		public override string ToString()
		{
			return Text.Value;
		}
	}
}
