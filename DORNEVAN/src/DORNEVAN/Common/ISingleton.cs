/*
 * Lets a class expose its shared instance through a static abstract property.
 */
namespace DORNEVAN.Common;


public interface ISingleton<out TSelf>
    where TSelf : class, ISingleton<TSelf>
{
  public static abstract TSelf Instance { get; }
}
