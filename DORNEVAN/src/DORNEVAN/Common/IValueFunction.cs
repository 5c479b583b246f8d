/*
 * Single-method contracts: value functions with zero or one input, and a boolean check over an
 * input.
 */
namespace DORNEVAN.Common;

public interface IValueFunction<out TOut>
{
  public TOut Execute();
}


public interface IValueFunction<out TOut, in T1>
{
  public TOut Execute(T1 input);
}

public interface IValuePrediction<T>
{
  public bool Execute(T input);
}
