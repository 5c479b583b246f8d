/*
 * Appends five choices to the caller's list and returns that same list. The first three are 15, 30
 * and 60 seconds stored as milliseconds and labelled with SharedControls.GenericSecondsText. The
 * last two are the special values 0 and uint.MaxValue, each shown with its own title from
 * AppBase.IglaSettings. Calling it again on the same list adds the entries again.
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
    /// Время операции фонаря после прикладывания метки
    /// </summary>
    internal static class TextAndValueObjectFlashlightOperationAfterTappingExtensions
    {
        /// <summary>
        /// Добавить режимы автовыключения фонаря
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static List<TextAndValueObject<uint>> AddFlashlightOperationAfterTapping(
            this List<TextAndValueObject<uint>> self)
        {
            // The 0 and uint.MaxValue entries come after the timed ones and have labels without a
            // number, unlike the timed entries. 30 seconds is stored as 30000.
            self.AddRange(new List<TextAndValueObject<uint>>
            {
                new TextAndValueObject<uint>(SecondsToMiliseconds(15), FormatSeconds(15)),
                new TextAndValueObject<uint>(SecondsToMiliseconds(30), FormatSeconds(30)),
                new TextAndValueObject<uint>(SecondsToMiliseconds(60), FormatSeconds(60)),
                new TextAndValueObject<uint>(0, I18nExtensions.ObserveI18n(
                                                CultureService.CurrentCultureInfo,
                                                () => AppBase.IglaSettings.FlashlightOperationAfterTappingOffTitle)
                                             ),
                new TextAndValueObject<uint>(uint.MaxValue, I18nExtensions.ObserveI18n(
                                                CultureService.CurrentCultureInfo,
                                                () => AppBase.IglaSettings.FlashlightOperationAfterTappingShutdownTitle)
                                             ),
            });
            return self;
        }

        /// <summary>
        /// Multiplies by 1000, so 60 becomes 60000; the uint result wraps only for inputs above
        /// 4294967.
        /// </summary>
        private static uint SecondsToMiliseconds(uint seconds) => seconds * 1000;

        private static IObservable<string>? FormatSeconds(int seconds)
        {
            // Shows the number, a space, then SharedControls.GenericSecondsText, the same text the
            // push list uses.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => SharedControls.GenericSecondsText,
                s => ZeroString.Format("{0} {1}", seconds, s));
        }
    }

}
