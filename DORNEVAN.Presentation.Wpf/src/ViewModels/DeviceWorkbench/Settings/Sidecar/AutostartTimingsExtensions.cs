/*
 * Builds the option list for an autostart-delay selector, pairing each value in seconds with a
 * localized label. CreateTimeToAutostart returns a new list on every call, so callers can change
 * it freely. The entries run from 5 minutes up to 24 hours, followed by one uint.MaxValue entry
 * whose label is a single localized title with no number. Minute entries go through
 * MinutesToSeconds and FormatMinute, and hour entries go through HoursToSeconds and one of two
 * hour formatters.
 */
#nullable enable
using DORNEVAN.Common.Text;
using DORNEVAN.I18N;
using System;
using System.Collections.Generic;

namespace DORNEVAN.Presentation.Wpf.ViewModels.DeviceWorkbench.Settings.Sidecar
{
    /// <summary>
    /// Список таймингов до автозапуска
    /// </summary>
    internal static class AutostartTimingsExtensions
    {
        /// <summary>
        /// Создание единого списка для селектов в устройствах
        /// </summary>
        /// <returns></returns>
        public static List<TextAndValueObject<uint>> CreateTimeToAutostart()
        {
            // Hours 2, 3, 4 and 24 use the HoursAltTitle word, while 5 through 20 use HoursTitle,
            // so adding or changing an hour entry also means choosing the matching formatter. For
            // example, 3 hours is stored as 10800 with the Alt title. The list order is the
            // display order.
            return new List<TextAndValueObject<uint>>
            {
                new TextAndValueObject<uint>(MinutesToSeconds(5u), FormatMinute(5)),
                new TextAndValueObject<uint>(MinutesToSeconds(10u), FormatMinute(10)),
                new TextAndValueObject<uint>(MinutesToSeconds(15u), FormatMinute(15)),
                new TextAndValueObject<uint>(MinutesToSeconds(20u), FormatMinute(20)),
                new TextAndValueObject<uint>(MinutesToSeconds(25u), FormatMinute(25)),
                new TextAndValueObject<uint>(MinutesToSeconds(30u), FormatMinute(30)),
                new TextAndValueObject<uint>(MinutesToSeconds(40u), FormatMinute(40)),
                new TextAndValueObject<uint>(MinutesToSeconds(50u), FormatMinute(50)),
                new TextAndValueObject<uint>(MinutesToSeconds(60u), FormatMinute(60)),
                new TextAndValueObject<uint>(MinutesToSeconds(90u), FormatMinute(90)),

                new TextAndValueObject<uint>(HoursToSeconds(2u), FormatHoursAlt(2)),
                new TextAndValueObject<uint>(HoursToSeconds(3u), FormatHoursAlt(3)),
                new TextAndValueObject<uint>(HoursToSeconds(4u), FormatHoursAlt(4)),
                new TextAndValueObject<uint>(HoursToSeconds(5u), FormatHours(5)),
                new TextAndValueObject<uint>(HoursToSeconds(6u), FormatHours(6)),
                new TextAndValueObject<uint>(HoursToSeconds(8u), FormatHours(8)),
                new TextAndValueObject<uint>(HoursToSeconds(10u), FormatHours(10)),
                new TextAndValueObject<uint>(HoursToSeconds(12u), FormatHours(12)),
                new TextAndValueObject<uint>(HoursToSeconds(16u), FormatHours(16)),
                new TextAndValueObject<uint>(HoursToSeconds(20u), FormatHours(20)),
                new TextAndValueObject<uint>(HoursToSeconds(24u), FormatHoursAlt(24)),
                new TextAndValueObject<uint>(uint.MaxValue, I18nExtensions.ObserveI18n(CultureService.CurrentCultureInfo, () => AppBase.IglaSettings.SlaveTimeoutForTagUserInterruptTitle)),
            };
        }

        private static uint MinutesToSeconds(uint minute)
        {
            // Plain uint multiplication. The listed inputs stay far below overflow, and 90 minutes
            // gives the largest minute value, 5400.
            return minute * 60;
        }

        private static uint HoursToSeconds(uint hour)
        {
            // For example, 24 hours gives 86400. Inputs above 1193046 would wrap the uint result.
            return hour * 3600;
        }

        /// <summary>
        /// Форматирование минут
        /// </summary>
        /// <param name="minute"></param>
        /// <returns></returns>
        private static IObservable<string>? FormatMinute(int minute)
        {
            // Applies "{0} {1}" to the MinutesTitle text, so 15 is shown as 15, a space and that
            // title. The title is passed as a getter lambda, not as a fixed string.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => AppBase.IglaSettings.MinutesTitle,
                s => ZeroString.Format("{0} {1}", minute, s));
        }

        /// <summary>
        /// Форматирование часов
        /// </summary>
        /// <param name="hour"></param>
        /// <returns></returns>
        private static IObservable<string>? FormatHoursAlt(int hour)
        {
            // Same shape as FormatMinute but with HoursAltTitle, which CreateTimeToAutostart uses
            // for 2, 3, 4 and 24 hours.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => AppBase.IglaSettings.HoursAltTitle,
                s => ZeroString.Format("{0} {1}", hour, s));
        }

        /// <summary>
        /// Форматирование часов
        /// </summary>
        /// <param name="hour"></param>
        /// <returns></returns>
        private static IObservable<string>? FormatHours(int hour)
        {
            // Uses HoursTitle, which CreateTimeToAutostart uses for 5, 6, 8, 10, 12, 16 and 20
            // hours.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => AppBase.IglaSettings.HoursTitle,
                s => ZeroString.Format("{0} {1}", hour, s));
        }
    }
}
