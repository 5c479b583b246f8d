/*
 * Variant of ReactivePropertyBinding whose constructors both set Mode to OneWay, so the target
 * follows the property's Value without writing back.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DORNEVAN.Reactive.Ui.Wpf.Bindings
{
	[MarkupExtensionReturnType(typeof(BindingExpression))]
	public class OneWayReactivePropertyBinding : ReactivePropertyBinding
	{
		public OneWayReactivePropertyBinding() : base()
		{
			Mode = BindingMode.OneWay;
		}

		public OneWayReactivePropertyBinding(PropertyPath property) : base(property)
		{
			Mode = BindingMode.OneWay;
		}
	}
}
