namespace DORNEVAN.Bussiness.Domain.AppUpdate;

public enum RepositoryOrigin
{
    Stable = 0,
    Preview = 1,
}

public enum RepositoryBranding
{
    Generic = 0,
    Export = 1,
    AutoWatch = 2,
    // Name the app (DORNEVAN.Presentation.Wpf) uses
    Author = Generic,
}
