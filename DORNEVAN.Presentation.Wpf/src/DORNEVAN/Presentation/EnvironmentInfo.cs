/*
 * Holds the application's compile-time identity: version strings, names, branding and default
 * theme. App uses AppDeveloper and AppFolder to place the settings folder under ApplicationData.
 * It compares FullVersion against the latest available update.
 */
using System;

using DORNEVAN.Common;
using DORNEVAN.Bussiness.Domain.AppUpdate;
using DORNEVAN.Bussiness.Common;
using ModernWpf;

namespace DORNEVAN.Presentation
{
    public static class EnvironmentInfo
    {
        public const string PublicVersion = "4.5.0.797";

        public const string FileVersion = "4.5.0.797-698";

        public const string BuildDate = "15.02.2023 14:38:37";

        /// <summary>
        /// Parsed from FileVersion, including its suffix, by VersionInfo.FromString; this is the
        /// value compared with the latest update.
        /// </summary>
        public static readonly VersionInfo FullVersion = VersionInfo.FromString(FileVersion);

        /// <summary>
        /// Version.Parse throws during type initialization if PublicVersion is malformed.
        /// </summary>
        public static readonly Version Version = Version.Parse(PublicVersion);

        public const string ApplicationName = "CONTOSO Flasher";

        public const RepositoryBranding RepositoryName = RepositoryBranding.Author;

        public const ApplicationTheme DefaultApplicationTheme = ApplicationTheme.Light;
        
        public const ApplicationBranding Branding = ApplicationBranding.Author;

        public const string SplashScreenPath = "assets/flashersplashru.png";

        public const string AppDeveloper = "Contoso";

        public const string AppFolder = "SoldaTo";

        public const bool TelemetryEnabledByDefault = false;
    }
}
