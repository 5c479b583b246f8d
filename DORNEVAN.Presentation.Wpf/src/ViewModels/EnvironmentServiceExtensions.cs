/*
 * Picks the kind of navigating link to show from the branding and the current UI culture. The AW
 * version gets none, ru-RU gets the default version, and en-US or any other culture gets the
 * export version.
 */
using System;
using System.Globalization;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.I18N;

namespace DORNEVAN.Presentation.Wpf.ViewModels;

static class EnvironmentServiceExtensions
{
	public static NavigatingLinkType SelectNavigatingLinkTypeFromBranding(this IEnvironmentService self)
	{
        // Calling an extension method on a null receiver does not fail by itself, so the null case
        // is turned into an exception here.
        if(self == null)
        {
			throw new NullReferenceException();
		}

        if(self.IsAwVersion())
        {
			return NavigatingLinkType.None;
		}

        var culture = CultureService.GetCurrentCulture();

        if(culture == CultureInfo.GetCultureInfo("en-US"))
        {
            return NavigatingLinkType.ExportVersion;
        }
        else
        if(culture == CultureInfo.GetCultureInfo("ru-RU"))
        {
            return NavigatingLinkType.DefaultVersion;
        }
        else
        {
            // Any culture that is neither en-US nor ru-RU falls back to the export version, the
            // same result as en-US.
            return NavigatingLinkType.ExportVersion;
        }
	}
}
