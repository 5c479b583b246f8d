namespace DORNEVAN.Bussiness.Common;

public enum ApplicationBranding
{
    Generic = 0,
    Export = 1,
    AutoWatch = 2,
    Manufactory = 3,
}
