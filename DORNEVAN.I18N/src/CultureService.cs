/*
 * Holds the application-wide culture in a volatile field and broadcasts each change through a
 * BehaviorSubject. SetCurrentCulture stores the new culture, switches the calling thread's UI
 * culture, and only then pushes the value to subscribers. Until the first set, GetCurrentCulture
 * falls back to the thread's CultureInfo.CurrentCulture.
 */
namespace DORNEVAN.I18N;

using System;
using System.Globalization;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

public static class CultureService
{
    private static volatile CultureInfo? currentCulture;

    public static IObservable<CultureInfo> CurrentCultureInfo => currentCultureBehavior.Publish().RefCount();

    private static readonly BehaviorSubject<CultureInfo> currentCultureBehavior = new(CultureInfo.CurrentCulture);

    public static void SetCurrentCulture(CultureInfo cultureInfo)
    {
        if (cultureInfo is null)
        {
            throw new ArgumentNullException(nameof(cultureInfo));
        }

        CultureInfo? previousCulture;
        do
        {
            previousCulture = currentCulture;
        }
        while (Interlocked.CompareExchange(ref currentCulture, cultureInfo, previousCulture) != previousCulture);

        // Only the calling thread's UI culture changes; other threads keep their own.
        Thread.CurrentThread.CurrentUICulture = cultureInfo;
        currentCultureBehavior.OnNext(cultureInfo);
    }

    public static CultureInfo GetCurrentCulture() => currentCulture ?? CultureInfo.CurrentCulture;
}
