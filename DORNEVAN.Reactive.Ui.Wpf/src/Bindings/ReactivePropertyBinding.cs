/*
 * Markup extension that turns a path naming a reactive property into a standard WPF Binding on
 * that property's Value member. The binding's source is the target element's DataContext, read
 * once when the extension is evaluated. Mode, Converter and ConverterParameter are passed straight
 * through to the generated Binding.
 */
using DORNEVAN.Common.Text;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace DORNEVAN.Reactive.Ui.Wpf.Bindings
{
	[MarkupExtensionReturnType(typeof(BindingExpression))]
	public class ReactivePropertyBinding : MarkupExtension
	{
		[ConstructorArgument("property")]
		public PropertyPath? Property { get; set; }

		public IValueConverter? Converter { get; set; }

		public object? ConverterParameter { get; set; }

		public BindingMode Mode { get; set; } = BindingMode.Default;
		public ReactivePropertyBinding() { }

		public ReactivePropertyBinding(PropertyPath? property)
		{
			Property = property;
		}

		public override object? ProvideValue(IServiceProvider serviceProvider)
		{
			if (serviceProvider is not IProvideValueTarget targetProvider)
				return null;

			var dependencyObj = targetProvider.TargetObject as FrameworkElement;

			// When the target is not a FrameworkElement there is no DataContext to read, so the
			// extension returns itself and builds no Binding.
			if (dependencyObj is null)
				return this;

			var dataContext = dependencyObj.DataContext;

			if (dataContext is string)
			{
				// ModernWpf brokes design time data.
				return dataContext;
			}

			// Example: a Property path of Name yields the binding path Name.Value. A null Property
			// throws here.
			var bindingPath = ZeroString.Format("{0}.Value", Property!.Path);

			var b = new Binding(bindingPath)
			{
				Source = dataContext,
				Mode = Mode,
				Converter = Converter,
				ConverterParameter = ConverterParameter
			};

			var bindingExpression = b.ProvideValue(serviceProvider);

			return bindingExpression;
		}
	}
}
