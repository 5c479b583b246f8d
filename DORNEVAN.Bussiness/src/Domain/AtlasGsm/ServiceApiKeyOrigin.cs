/*
 * Selects among three API key origins, with explicit numeric values.
 */
namespace DORNEVAN.Bussiness.Domain.AtlasGsm;

public enum ServiceApiKeyOrigin
{
    Generic = 0,
    Export = 1,
    Autowatch = 2,
}
