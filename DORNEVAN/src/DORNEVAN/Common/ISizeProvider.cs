/*
 * Lets a type report a fixed size through a static abstract property.
 */
namespace DORNEVAN.Common;

public interface ISizeProvider<T>
{
  static abstract int Size { get; }
}
