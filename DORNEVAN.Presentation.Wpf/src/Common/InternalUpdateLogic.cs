/*
 * Hands control from an exiting application process to the next one through a small file in the
 * roaming application data folder. CreateUpdateHelper records the current process ID there.
 * CheckForExitUpdatingApplication, run by a later process, reads that ID, blocks until that
 * process ends and then removes the file. RestartApplication starts a new process under the
 * current process name and shuts down the WPF application.
 */
using System;
using System.Diagnostics;
using System.IO;
using DORNEVAN.Common;
using DORNEVAN.Common.Async;

namespace DORNEVAN.Presentation.Wpf.Common;

internal static class InternalUpdateLogic
{
    private const string UpdateHelperFile = "app.dat";

    public static void CreateUpdateHelper()
    {
        var fileName = HelperFilePath();

        // Any earlier helper file is removed so that only the current process ID ends up in it.
        if (File.Exists(fileName))
        {
            File.Delete(fileName);
        }

        var process = Process.GetCurrentProcess();

        using var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        using var writer = new StreamWriter(fs);
        writer.WriteLine(process.Id);
    }

    public static bool CheckForExitUpdatingApplication()
    {
        var fileName = HelperFilePath();

        if (!File.Exists(fileName))
        {
            return false;
        }

        // Surrounding whitespace such as the trailing newline still parses, so "4321\r\n" gives
        // 4321. Content that can't be parsed returns false and leaves the file in place.
        if (!int.TryParse(File.ReadAllText(fileName), out var id))
        {
            return false;
        }

        try
        {
            // If no process has that ID the lookup throws and the method returns false. The
            // finally block deletes the file either way.
            Process.GetProcessById(id).WaitForExit();
        }
        catch
        {
            return false;
        }
        finally
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        return true;
    }

    public static void RestartApplication()
    {
        var process = Process.GetCurrentProcess();
        Process.Start(new ProcessStartInfo(process.ProcessName));
        System.Windows.Application.Current.Shutdown(0);
    }

    private static string HelperFilePath()
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Fabrikam", "SoldaTo");

        if (!Directory.Exists(folder))
        {
            PathEx.EvaluatePath(folder);
        }

        return Path.Combine(folder, UpdateHelperFile);
    }
}
