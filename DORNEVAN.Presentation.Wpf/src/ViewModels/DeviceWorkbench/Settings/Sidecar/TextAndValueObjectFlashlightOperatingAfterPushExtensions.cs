/*
 * Appends four choices to the caller's list and returns that same list: 15, 30 and 60 seconds
 * stored as milliseconds, then one uint.MaxValue entry. The numeric entries are labelled with
 * SharedControls.GenericSecondsText. The last entry shows only its own title from
 * AppBase.IglaSettings.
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
    /// Время операции фонаря после прикладывания фонаря
    /// </summary>
    internal static class TextAndValueObjectFlashlightOperatingAfterPushExtensions
    {
        /// <summary>
        /// Добавить режимы автовыключения фонаря
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static List<TextAndValueObject<uint>> AddFlashlightOperatingAfterPush(
            this List<TextAndValueObject<uint>> self)
        {
            // The list order is the display order, and the uint.MaxValue entry stays last. 60
            // seconds is stored as 60000.
            self.AddRange(new List<TextAndValueObject<uint>>
            {
                new TextAndValueObject<uint>(SecondsToMiliseconds(15), FormatSeconds(15)),
                new TextAndValueObject<uint>(SecondsToMiliseconds(30), FormatSeconds(30)),
                new TextAndValueObject<uint>(SecondsToMiliseconds(60), FormatSeconds(60)),
                new TextAndValueObject<uint>(uint.MaxValue, I18nExtensions.ObserveI18n(
                                                CultureService.CurrentCultureInfo,
                                                () => AppBase.IglaSettings.FlashlightOperatingAfterPushShutdownTitle)
                                             ),
            });
            return self;
        }

        /// <summary>
        /// For example, 15 becomes 15000; the uint result wraps only for inputs above 4294967.
        /// </summary>
        private static uint SecondsToMiliseconds(uint seconds) => seconds * 1000;

        private static IObservable<string>? FormatSeconds(int seconds)
        {
            // Shows the number, a space, then the generic seconds text, so 30 is shown as 30
            // followed by that text.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => SharedControls.GenericSecondsText,
                s => ZeroString.Format("{0} {1}", seconds, s));
        }
    }

}
