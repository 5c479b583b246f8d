/*
 * Markup extension for localized text. At runtime it splits Member at the first dot into a type
 * name and a resource key. It resolves the type through the XAML type resolver and binds one-way
 * to the Value of an observable built from CultureService.CurrentCultureInfo on the main-thread
 * scheduler. In design mode it falls back to StaticExtension's static member lookup. Malformed
 * input yields placeholder strings instead of exceptions, except when the service provider is
 * null.
 */
using DORNEVAN.Common.Threading;
using DORNEVAN.I18N;
using DORNEVAN.Reactive.Ui.ComponentModel;
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Markup;

namespace DORNEVAN.Reactive.Ui.Wpf.I18N
{
	[TypeConverter(typeof(TranslateConverter))]
	[MarkupExtensionReturnType(typeof(object))]
	public class TranslateExtension : StaticExtension
	{
		public TranslateExtension() { }
		public TranslateExtension(string member) : base(member) { }

		public override object ProvideValue(IServiceProvider serviceProvider)
			=> !ModernWpf.Designer.IsRunningInDesignMode
			? ProvideRuntimeValue(serviceProvider)
			: base.ProvideValue(serviceProvider);

		private object ProvideRuntimeValue(IServiceProvider serviceProvider)
		{
			var dotPosition = Member.IndexOf('.');
			if (dotPosition < 0)
				return "<unknown:0>";

			var strTypeName = Member[..dotPosition];
			if (string.IsNullOrEmpty(strTypeName))
				return "<unknown:1>";

			if (serviceProvider == null)
				throw new ArgumentNullException(nameof(serviceProvider));

			if (serviceProvider.GetService(typeof(IXamlTypeResolver)) is not IXamlTypeResolver typeResolver)
				return "<unknown:2>";

			var type = typeResolver.Resolve(strTypeName);

			// Example: Member "Strings.Title" gives the type name "Strings" and the key "Title".
			// Member "Strings." leaves an empty key and returns the <unknown:3> placeholder.
			var strMemberAccessor = Member.Substring(dotPosition + 1, Member.Length - dotPosition - 1);

			if (string.IsNullOrEmpty(strMemberAccessor))
				return "<unknown:3>";

			var resourceManager = DynamicResourceResolving.GetRuntimeResourceManagerFromResourceType(type);

			var observable = CultureService.CurrentCultureInfo.ToLightweightObservableI18n(
				TaskEx.MainThreadScheduler,
				resourceManager,
				strMemberAccessor);

			var ret = new Binding(nameof(IObservableOneWayProperty.Value))
			{
				Source = observable,
				Mode = BindingMode.OneWay
			};

			return ret.ProvideValue(serviceProvider);
		}
	}
}
