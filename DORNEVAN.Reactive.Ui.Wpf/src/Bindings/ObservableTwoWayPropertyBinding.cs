/*
 * Variant of ReactivePropertyBinding whose constructors both set Mode to TwoWay, so edits in the
 * target write back to the property's Value.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DORNEVAN.Reactive.Ui.Wpf.Bindings
{
	[MarkupExtensionReturnType(typeof(BindingExpression))]
	public class ObservableTwoWayPropertyBinding : ReactivePropertyBinding
	{
		public ObservableTwoWayPropertyBinding() : base()
		{
			Mode = BindingMode.TwoWay;
		}

		public ObservableTwoWayPropertyBinding(PropertyPath property) : base(property)
		{
			Mode = BindingMode.TwoWay;
		}
	}
}
