/*
 * Appends sleep-delay choices to the caller's list and returns that same list. There are three
 * timed entries, 1, 2 and 3 minutes stored as milliseconds, followed by a 0 entry labelled with
 * TimeToSleepModeOffTitle. Numeric labels use SharedControls.GenericMinutesText rather than the
 * minute titles in AppBase.IglaSettings.
 */
#nullable enable
using System;
using System.Collections.Generic;
using DORNEVAN.Common.Text;
using DORNEVAN.I18N;
using DORNEVAN.I18N.Controls;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    /// <summary>
    /// Время ожидания перехода в сон
    /// </summary>
    internal static class TextAndValueObjectForTimeToSleepExtensions
    {
        public static List<TextAndValueObject<uint>> AddTimeToSleep(this List<TextAndValueObject<uint>> self)
        {
            // 1, 2 and 3 minutes are stored as 60000, 120000 and 180000. The 0 entry comes last
            // and shows only its title, with no number.
            self.AddRange(new List<TextAndValueObject<uint>>()
            {
                new TextAndValueObject<uint>(
                    MinutesToMiliseconds(1),
                    FormatMinutes(1)
                    ),
                new TextAndValueObject<uint>(
                    MinutesToMiliseconds(2),
                    FormatMinutes(2)
                    ),
                new TextAndValueObject<uint>(
                    MinutesToMiliseconds(3),
                    FormatMinutes(3)
                    ),

                new TextAndValueObject<uint>(
                    0,
                    I18nExtensions.ObserveI18n(
                        CultureService.CurrentCultureInfo,
                        () => AppBase.IglaSettings.TimeToSleepModeOffTitle)
                    ),
            });
            return self;
        }

        /// <summary>
        /// Перевод минут в миллисекунды
        /// </summary>
        /// <param name="minute"></param>
        /// <returns></returns>
        private static uint MinutesToMiliseconds(uint minute) => minute * 60 * 1000;

        private static IObservable<string> FormatMinutes(int minutes)
        {
            // Shows the number, a space, then the generic minutes text, so 2 is shown as 2
            // followed by that text.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => SharedControls.GenericMinutesText,
                s => ZeroString.Format("{0} {1}", minutes, s)
            );
        }
    }
}
