using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace DORNEVAN.Reactive.Ui.Wpf.I18N
{
	/// <summary>
	/// Lets XAML writing turn a TranslateExtension back into its markup, {Translate Member}.
	/// </summary>
	public class TranslateConverter : TypeConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext? context, Type? destinationType)
			=> destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);

		public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type destinationType)
		{
			// Only Member is written back, through the single-string constructor, so markup such
			// as {Translate Strings.Title} round-trips.
			if (destinationType == typeof(InstanceDescriptor) && value is TranslateExtension extension)
				return new InstanceDescriptor(typeof(TranslateExtension).GetConstructor(new[] { typeof(string) }), new object[] { extension.Member });

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
