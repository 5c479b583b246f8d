using DORNEVAN.Common.Threading;
using DORNEVAN.I18N;
using DORNEVAN.Reactive.Ui.ComponentModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Data;
using System.Windows.Markup;

namespace DORNEVAN.Reactive.Ui.Wpf
{
	/// <summary>
	/// {ObserveI18n {x:Static AppBase.Group.Key}}: the text the x:Static gave, kept translated as the
	/// culture changes. The text is traced back to its resource key among the resource classes of
	/// DORNEVAN.I18N in the culture it was read in; text found in none stays as it is.
	/// </summary>
	[MarkupExtensionReturnType(typeof(object))]
	public class ObserveI18nExtension : MarkupExtension
	{
		private static readonly Dictionary<CultureInfo, Dictionary<string, (ResourceManager Manager, string Key)>> keysByText = new();

		public ObserveI18nExtension() { }
		public ObserveI18nExtension(string text) { Text = text; }

		[ConstructorArgument("text")]
		public string? Text { get; set; }

		public override object? ProvideValue(IServiceProvider serviceProvider)
		{
			if (ModernWpf.Designer.IsRunningInDesignMode || Text == null
				|| !FindKeys(CultureInfo.CurrentUICulture).TryGetValue(Text, out var source))
				return Text;

			var observable = CultureService.CurrentCultureInfo.ToLightweightObservableI18n(
				TaskEx.MainThreadScheduler,
				source.Manager,
				source.Key);

			return new Binding(nameof(IObservableOneWayProperty.Value))
			{
				Source = observable,
				Mode = BindingMode.OneWay
			}.ProvideValue(serviceProvider);
		}

		private static Dictionary<string, (ResourceManager Manager, string Key)> FindKeys(CultureInfo culture)
		{
			lock (keysByText)
			{
				if (keysByText.TryGetValue(culture, out var keys))
					return keys;

				keys = new Dictionary<string, (ResourceManager Manager, string Key)>();
				var resourceTypes = typeof(CultureService).Assembly.GetTypes()
					.Where(t => t.GetProperty(nameof(ResourceManager))?.PropertyType == typeof(ResourceManager));
				foreach (var type in resourceTypes)
				{
					var manager = DynamicResourceResolving.GetRuntimeResourceManagerFromResourceType(type);
					var set = manager.GetResourceSet(culture, true, true);
					if (set == null)
						continue;

					foreach (DictionaryEntry entry in set)
						if (entry.Value is string text)
							keys.TryAdd(text, (manager, (string)entry.Key));
				}

				return keysByText[culture] = keys;
			}
		}
	}
}
