/*
 * Exposes version details from EnvironmentInfo, a fixed branding and a fixed application name.
 * ShortVersion keeps only major.minor, for example 3.7.
 */
using System;
using DORNEVAN.Bussiness.Common;
using DORNEVAN.Common;

namespace DORNEVAN.Presentation.Wpf.Common;

public class EnvironmentService : IEnvironmentService
{
    public VersionInfo Version => EnvironmentInfo.FullVersion;

    public ApplicationBranding Branding => ApplicationBranding.SoldaTo;

    public string FullVersion => EnvironmentInfo.FullVersion.ToString();

    public string ShortVersion => EnvironmentInfo.Version.ToString(2);

    public string ApplicationName => "FABRIKAM Flasher";
}
