namespace DORNEVAN.Bussiness.Common;

public enum ApplicationBranding
{
    Generic = 0,
    Export = 1,
    AutoWatch = 2,
    Manufactory = 3,
    // Names the app (DORNEVAN.Presentation.Wpf) uses: the generic program, whose repository is "soldato"
    Author = Generic,
    SoldaTo = Generic,
}
