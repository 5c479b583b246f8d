/*
 * A named, tagged group of setting sidecars with a flag that allows deferred loading. It is built
 * either from one list or by joining several lists.
 */
using System;
using System.Collections.Generic;
using DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar.Tags;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
	public class SettingCollectionGroup
	{
		public IObservable<string>Name { get; }

		public SettingCollectionTags Tag { get; }

		public bool AllowedDeferredLoading { get; }

		public IReadOnlyList<ISettingSidecar>Collection { get; }

		public SettingCollectionGroup(
			IObservable<string>name,
			SettingCollectionTags groupTag,
			bool isAdvanced,
			IReadOnlyList<ISettingSidecar>collection)
		{
			Name = name;
			Tag = groupTag;
			// The isAdvanced argument is what becomes AllowedDeferredLoading.
			AllowedDeferredLoading = isAdvanced;

			// The caller's list is kept by reference, not copied, and a null list throws. A call
			// passing one list binds to this constructor, because C# prefers the normal form over
			// the expanded params form.
			Collection = collection ?? throw new ArgumentNullException(nameof(collection));
		}

		public SettingCollectionGroup(
			IObservable<string>name,
			SettingCollectionTags groupTag,
			bool isAdvanced,
			params IReadOnlyList<ISettingSidecar>[]sidecarCollections)
		{
			Name = name;
			Tag = groupTag;
			AllowedDeferredLoading = isAdvanced;
			Collection = InitializeFromLists(sidecarCollections);
		}

		/// <summary>
		/// Lists are joined in argument order and duplicates are kept: [a,b] and [b,c] give
		/// [a,b,b,c]. A null inner list throws from AddRange.
		/// </summary>
		private static IReadOnlyList<ISettingSidecar>InitializeFromLists(IReadOnlyList<IReadOnlyList<ISettingSidecar>>sidecarCollections)
		{
			var result = new List<ISettingSidecar>();

			foreach(var sidecarCollection in sidecarCollections)
			{
				result.AddRange(sidecarCollection);
			}

			return result;
		}
	}
}
