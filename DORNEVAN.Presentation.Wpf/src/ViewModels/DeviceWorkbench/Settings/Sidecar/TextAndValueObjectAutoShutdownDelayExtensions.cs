/*
 * Appends auto-shutdown choices from 1 to 5 hours in half-hour steps to the caller's list and
 * returns that same list. Each value is stored in milliseconds with a localized hours label. Whole
 * hours use the int overload of FormatHours and half hours the float overload; the literal passed
 * as the argument decides which overload is chosen.
 */
#nullable enable
using DORNEVAN.Common.Text;
using DORNEVAN.I18N;
using DORNEVAN.I18N.Controls;
using System;
using System.Collections.Generic;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    internal static class TextAndValueObjectAutoShutdownDelayExtensions
    {
        /// <summary>
        /// Добавить режимы автовыключения фонаря
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static List<TextAndValueObject<uint>> AddAutoShutdownDelay(this List<TextAndValueObject<uint>> self)
        {
            self.AddRange(new List<TextAndValueObject<uint>>
            {
                new TextAndValueObject<uint>(HoursToMiliseconds(1), FormatHours(1)),
                new TextAndValueObject<uint>(HoursToMiliseconds(1.5f), FormatHours(1.5f)),
                new TextAndValueObject<uint>(HoursToMiliseconds(2), FormatHours(2)),
                new TextAndValueObject<uint>(HoursToMiliseconds(2.5f), FormatHours(2.5f)),
                new TextAndValueObject<uint>(HoursToMiliseconds(3), FormatHours(3)),
                new TextAndValueObject<uint>(HoursToMiliseconds(3.5f), FormatHours(3.5f)),
                new TextAndValueObject<uint>(HoursToMiliseconds(4), FormatHours(4)),
                new TextAndValueObject<uint>(HoursToMiliseconds(4.5f), FormatHours(4.5f)),
                new TextAndValueObject<uint>(HoursToMiliseconds(5), FormatHours(5)),
            });
            return self;
        }

        /// <summary>
        /// Multiplies in float and truncates to uint. For example, 1.5 gives 5400000 and 5 gives
        /// 18000000, both exact.
        /// </summary>
        private static uint HoursToMiliseconds(float seconds) => (uint)(seconds * 60 * 60 * 1000);

        private static IObservable<string>? FormatHours(int hours)
        {
            // Whole-hour label: the number, a space, then SharedControls.GenericHoursText.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => SharedControls.GenericHoursText,
                s => ZeroString.Format("{0} {1}", hours, s));
        }

        private static IObservable<string> FormatHours(float hours)
        {
            // "{0:F1}" prints exactly one fractional digit, so 2.5f is shown with one decimal
            // place, followed by the same hours text.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => SharedControls.GenericHoursText,
                s => ZeroString.Format("{0:F1} {1}", hours, s));
        }
    }
}
