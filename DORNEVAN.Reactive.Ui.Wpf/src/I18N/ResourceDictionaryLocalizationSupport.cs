using DORNEVAN.I18N;
using System;
using System.Collections;
using System.Globalization;
using System.Reactive.Linq;
using System.Windows;

namespace DORNEVAN.Reactive.Ui.Wpf
{
	/// <summary>
	/// A resource dictionary holding the strings of one DORNEVAN.I18N resource class (SourceKey: its
	/// name, e.g. "IglaSettings" for AppBase.IglaSettings), under their resource keys, in the current
	/// culture: {DynamicResource Key} follows culture changes.
	/// </summary>
	public class ResourceDictionaryLocalizationSupport : ResourceDictionary
	{
		private string? sourceKey;
		private IDisposable? subscription;

		public string? SourceKey
		{
			get => sourceKey;
			set
			{
				sourceKey = value;
				subscription?.Dispose();

				var type = typeof(CultureService).Assembly.GetType($"{typeof(CultureService).Namespace}.AppBase.{value}")
					?? typeof(CultureService).Assembly.GetType($"{typeof(CultureService).Namespace}.{value}")
					?? throw new ArgumentException($"No resource class named {value}", nameof(value));
				var manager = DynamicResourceResolving.GetRuntimeResourceManagerFromResourceType(type);

				subscription = CultureService.CurrentCultureInfo.Subscribe(culture =>
				{
					var set = manager.GetResourceSet(culture, true, true);
					if (set == null)
						return;

					foreach (DictionaryEntry entry in set)
						this[entry.Key] = entry.Value;
				});
			}
		}
	}
}
