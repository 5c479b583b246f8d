/*
 * Appends choices for the automatic exit time from service mode to the caller's list and returns
 * that same list. Values are ushort seconds, not milliseconds, built by MinutesSecondsToSecondes
 * from a minute and a second part. Labels use different titles depending on the value:
 * SecondsTitle for the 30-second entry, MinutesSingleTitle for 1 minute and 1 minute 30,
 * MinutesAltTitle for 2 to 4 minutes, and MinutesTitle through FormatMinutes from 5 minutes
 * upward. The choices run from 30 seconds to 30 minutes in the order shown.
 */
#nullable enable
using System;
using System.Collections.Generic;
using DORNEVAN.Common.Text;
using DORNEVAN.I18N;
using DORNEVAN.I18N.Controls;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    internal static class TextAndValueObjectForServiceModeListExtensions
    {
        /// <summary>
        /// Список времени выхода из сервистного режима
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static List<TextAndValueObject<ushort>> AddServiceModeAutoExitModes(
            this List<TextAndValueObject<ushort>> self)
        {
            // Mixed entries such as 1 minute 30 use the overload of ObserveFormattableI18n that
            // takes two getters, so the minutes title and the seconds title are combined into one
            // label; the 1:30 entry formats "1 {0} 30 {1}". Stored values follow minutes × 60 +
            // seconds: 30 seconds is 30, 1:30 is 90, 2:30 is 150 and 30 minutes is 1800. AddRange
            // keeps earlier entries and does not remove duplicates. The literal 02 is the same
            // value as 2.
            self.AddRange(new List<TextAndValueObject<ushort>>()
                          {
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(0,30),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  () => AppBase.IglaSettings.SecondsTitle,
                                  s=> ZeroString.Format("30 {0}", s))
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(1,0),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  () => AppBase.IglaSettings.MinutesSingleTitle,
                                  s=> ZeroString.Format("1 {0}", s))
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(1,30),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  () => AppBase.IglaSettings.MinutesSingleTitle,
                                  () => AppBase.IglaSettings.SecondsTitle,
                                  (s1,s2)=> ZeroString.Format("1 {0} 30 {1}", s1, s2))
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(02,0),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  ()=> AppBase.IglaSettings.MinutesAltTitle,
                                  s=> ZeroString.Format("2 {0}", s))
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(2,30),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  () => AppBase.IglaSettings.MinutesAltTitle,
                                  () => AppBase.IglaSettings.SecondsTitle,
                                  (s1,s2)=> $"2 {AppBase.IglaSettings.MinutesAltTitle} 30 {AppBase.IglaSettings.SecondsTitle}")
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(3,00),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  () => AppBase.IglaSettings.MinutesAltTitle,
                                  s=> ZeroString.Format("3 {0}", s))
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(4,00),
                                  I18nExtensions.ObserveFormattableI18n(
                                  CultureService.CurrentCultureInfo,
                                  () => AppBase.IglaSettings.MinutesAltTitle,
                                  s=> ZeroString.Format("4 {0}", s))
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(5,00),
                                  FormatMinutes(5)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(6, 0),
                                  FormatMinutes(6)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(7, 0),
                                  FormatMinutes(7)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(8, 0),
                                  FormatMinutes(8)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(9, 0),
                                  FormatMinutes(9)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(10,0),
                                  FormatMinutes(10)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(15,0),
                                  FormatMinutes(15)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(20,0),
                                  FormatMinutes(20)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(25,0),
                                  FormatMinutes(25)
                                  ),
                              new TextAndValueObject<ushort>(
                                  MinutesSecondsToSecondes(30,0),
                                  FormatMinutes(30)
                                  ),
                          });
            return self;
        }

        /// <summary>
        /// Перевод минут и секунд в абсолютное значение секунд
        /// </summary>
        /// <param name="minutes"></param>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private static ushort MinutesSecondsToSecondes(byte minutes, byte seconds)
        {
            // Starting from zero means (0, 0) returns 0.
            ushort result = 0;
            if (minutes > 0)
            {
                // byte × 60 is computed as int and then cast. The largest possible byte input,
                // 255, gives 15300, which fits in ushort.
                result = (ushort)(minutes * 60);
            }

            if (seconds > 0)
            {
                // For example, (1, 30) gives 60 + 30 = 90, and (0, 30) gives 30. The largest
                // total, 15300 + 255 = 15555, still fits in ushort.
                result += seconds;
            }

            // This value is stored as the entry's seconds count.
            return result;
        }


        private static IObservable<string> FormatMinutes(int minutes)
        {
            // Used for 5 minutes and above with MinutesTitle, so 10 is shown as 10, a space and
            // that title. The earlier entries build their labels inline because they need other
            // title forms.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => AppBase.IglaSettings.MinutesTitle,
                s => ZeroString.Format("{0} {1}", minutes, s));
        }

    }
}
