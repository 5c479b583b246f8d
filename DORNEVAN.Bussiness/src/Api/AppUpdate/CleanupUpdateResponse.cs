/*
 * An empty type with no members, so its instances carry no data.
 */
namespace DORNEVAN.Bussiness.Api.AppUpdate;

public class CleanupUpdateResponse
{
    
}
