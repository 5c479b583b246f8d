/*
 * Appends timeout choices to a list the caller supplies, each value in milliseconds paired with a
 * seconds label. AddSlaveTagDetectionTOutModes changes and returns that same list, so it can
 * follow a new list or another Add method in one expression. The values run 0, 5, 10, 15, 20, 25,
 * 30, 40, 50, 60, 90 and 120 seconds; each is converted by SecondsToMiliseconds and labelled by
 * FormatSeconds with SecondsTitle.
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
    /// Список таймаутов метки подчиненного в секундах
    /// </summary>
    internal static class TextAndValuObjectForSlaveTagDetectionTOutExtensions
    {
        /// <summary>
        /// Список таймаутов метки подчиненного в секундах
        /// </summary>
        /// <param name="self"></param>
        /// <returns></returns>
        public static List<TextAndValueObject<uint>> AddSlaveTagDetectionTOutModes(this List<TextAndValueObject<uint>> self)
        {
            // AddRange keeps what the list already holds and does not check for duplicates, so
            // calling this twice on one list adds every entry twice. Each value is multiplied by
            // 1000; for example, 120 seconds is stored as 120000. The zero entry is stored as 0
            // and labelled as a number of seconds like the others, not with a separate title.
            self.AddRange(new List<TextAndValueObject<uint>>()
                          {
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(0),
                                  FormatSeconds(0)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(5),
                                  FormatSeconds(5)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(10),
                                  FormatSeconds(10)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(15),
                                  FormatSeconds(15)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(20),
                                  FormatSeconds(20)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(25),
                                  FormatSeconds(25)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(30),
                                  FormatSeconds(30)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(40),
                                  FormatSeconds(40)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(50),
                                  FormatSeconds(50)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(60),
                                  FormatSeconds(60)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(90),
                                  FormatSeconds(90)
                                  ),
                              new TextAndValueObject<uint>(
                                  SecondsToMiliseconds(120),
                                  FormatSeconds(120)
                                  ),
                          });
            // Returns the argument itself, not a copy, so the method can be used inline, as in new
            // List<TextAndValueObject<uint>>().AddSlaveTagDetectionTOutModes().
            return self;
        }

        /// <summary>
        /// Перевод секунду в миллисекунды
        /// </summary>
        /// <param name="second"></param>
        /// <returns></returns>
        private static uint SecondsToMiliseconds(uint second) => second * 1000;

        /// <summary>
        /// Форматирование времени в секундах
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        private static IObservable<string>? FormatSeconds(int seconds)
        {
            // Produces "{0} {1}" from the seconds and the SecondsTitle text, so 90 is shown as 90,
            // a space and that title, while its stored value is 90000.
            return I18nExtensions.ObserveFormattableI18n(
                CultureService.CurrentCultureInfo,
                () => AppBase.IglaSettings.SecondsTitle,
                s => ZeroString.Format("{0} {1}", seconds, s));
        }
    }
}
