/*
 * Lets only one instance of the application run. The static constructor runs before the first
 * instance is created and takes a machine-wide named mutex. It then looks for another process with
 * the same name; if one exists, it restores and flashes that process's window and exits this
 * process with code 0. The mutex only serializes this check among starting instances and is
 * released before WPF starts.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using DORNEVAN.Common.Platform.Win32;

namespace DORNEVAN.Presentation.Wpf.Common;

public class SingleInstanceApplication : Application
{
    private const string MutexName = "Fabrikam_SoldaTo_DesktopPresentation_Mutex";
    private const int SuccessfulExitCode = 0;

    static SingleInstanceApplication()
    {
        using var mutex = new Mutex(false, MutexName);

        // Granting the world SID full control lets processes running under other accounts open the
        // same mutex.
        var rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
        var sec = new MutexSecurity();
        sec.AddAccessRule(rule);

        mutex.SetAccessControl(sec);

        var hasExclusiveAccess =
            false;

        try
        {
            // When a previous process left the update helper file, this waits for that process to
            // end before checking for running instances.
            if (InternalUpdateLogic.CheckForExitUpdatingApplication())
            {
                // after application update "hot" period
                Thread.Sleep(3000);
            }

            try
            {
                hasExclusiveAccess = mutex.WaitOne(5000, false);

                if (!hasExclusiveAccess)
                {
                    // Because it is thrown from a static constructor, this reaches callers wrapped
                    // in a TypeInitializationException.
                    throw new TimeoutException("Timeout waiting for exclusive access.");
                }
            }
            catch (AbandonedMutexException)
            {
                hasExclusiveAccess = false;
            }

            var current =
                Process.GetCurrentProcess();
            var existing =
                Process.GetProcessesByName(current.ProcessName).FirstOrDefault(p => p.Id != current.Id);

            if (existing == null)
            {
                // Не слишком хороший вариант чистого выхода,
                // поэтому запускаем основное приложение.
                return;
            }

            var hWnd = existing.MainWindowHandle;

            if (Native.IsIconic(hWnd))
            {
                Native.ShowWindow(hWnd, (int)WindowShowStyle.Restore);
            }

            Native.FlashNotification(hWnd);

            // Cleared before the explicit release so the finally block does not release the mutex
            // a second time.
            hasExclusiveAccess =
                false;
            mutex.ReleaseMutex();
            Environment.Exit(SuccessfulExitCode);
        }
        finally
        {
            // If we reach here, we have exclusive access to the mutex we're
            //  good to go and start WPF
            if (hasExclusiveAccess)
            {
                mutex.ReleaseMutex();
            }
        }
    }
}
