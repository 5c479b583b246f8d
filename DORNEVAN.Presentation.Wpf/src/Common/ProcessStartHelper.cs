/*
 * Opens a URL with the operating system's default handler by starting the platform's opener
 * command with the URL as its argument.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DORNEVAN.Presentation.Wpf.Common;

public static class ProcessStartHelper
{
    public static void OpenBrowser(Uri url)
    {
        var psi = new ProcessStartInfo()
        {
            Arguments = url.ToString(),
        };

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            psi.FileName = "explorer";
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            psi.FileName = "xdg-open";
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            psi.FileName = "open";
        }
        else
        {
            // Any platform other than Windows, Linux or macOS is rejected.
            throw new NotSupportedException();
        }

        Process.Start(psi);
    }
}
