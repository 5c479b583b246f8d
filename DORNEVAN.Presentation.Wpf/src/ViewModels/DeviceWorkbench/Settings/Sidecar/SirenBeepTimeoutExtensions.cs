/*
 * Supplies the choices for a siren beep-length selector, each a ushort in milliseconds paired with
 * a localized label. CreateSirenBeepTimeout builds a new list on every call, with steps from 5 to
 * 900 followed by a final 1000 entry. Numeric labels come from FormatMilliseconds, which joins the
 * number with the MillisecondsTitle text.
 */
#nullable enable
using DORNEVAN.Common.Text;
using DORNEVAN.I18N;
using System;
using System.Collections.Generic;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    /// <summary>
    /// Время длинного или короткого звука
    /// </summary>
    internal static class SirenBeepTimeoutExtensions
    {
        /// <summary>
        /// Values are stored exactly as listed, with no conversion, so each number is the
        /// millisecond count itself, and ushort limits any added entry to 65535. The 1000 entry is
        /// labelled as one second using SecondsSingleTitle, so it reads "1" followed by that title
        /// instead of a millisecond count. The list order is the display order.
        /// </summary>
        public static List<TextAndValueObject<ushort>> CreateSirenBeepTimeout()
        {
            return new List<TextAndValueObject<ushort>>()
            {
                new TextAndValueObject<ushort>(5, FormatMilliseconds(5)),
                new TextAndValueObject<ushort>(10, FormatMilliseconds(10)),
                new TextAndValueObject<ushort>(20, FormatMilliseconds(20)),
                new TextAndValueObject<ushort>(30, FormatMilliseconds(30)),
                new TextAndValueObject<ushort>(40, FormatMilliseconds(40)),
                new TextAndValueObject<ushort>(50, FormatMilliseconds(50)),
                new TextAndValueObject<ushort>(75, FormatMilliseconds(75)),
                new TextAndValueObject<ushort>(100, FormatMilliseconds(100)),
                new TextAndValueObject<ushort>(125, FormatMilliseconds(125)),
                new TextAndValueObject<ushort>(150, FormatMilliseconds(150)),
                new TextAndValueObject<ushort>(200, FormatMilliseconds(200)),
                new TextAndValueObject<ushort>(250, FormatMilliseconds(250)),
                new TextAndValueObject<ushort>(300, FormatMilliseconds(300)),
                new TextAndValueObject<ushort>(350, FormatMilliseconds(350)),
                new TextAndValueObject<ushort>(400, FormatMilliseconds(400)),
                new TextAndValueObject<ushort>(500, FormatMilliseconds(500)),
                new TextAndValueObject<ushort>(600, FormatMilliseconds(600)),
                new TextAndValueObject<ushort>(700, FormatMilliseconds(700)),
                new TextAndValueObject<ushort>(800, FormatMilliseconds(800)),
                new TextAndValueObject<ushort>(900, FormatMilliseconds(900)),
                new TextAndValueObject<ushort>(1000, I18nExtensions.ObserveFormattableI18n(
                                                        CultureService.CurrentCultureInfo,
                                                        () => AppBase.IglaSettings.SecondsSingleTitle,
                                                        s => ZeroString.Format("1 {0}", s))
                                             ),
            };
        }

        /// <summary>
        /// Форматирование времени в миллисекундах
        /// </summary>
        /// <param name="ms"></param>
        /// <returns></returns>
        private static IObservable<string>? FormatMilliseconds(ushort ms)
        {
            // Produces "{0} {1}" from the number and the MillisecondsTitle text, so 250 is shown
            // as 250, a space and that title. The title is passed as a getter lambda through
            // AppBase.IglaSettings, not as a fixed string.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => AppBase.IglaSettings.MillisecondsTitle,
                s => ZeroString.Format("{0} {1}", ms, s));
        }
    }
}
