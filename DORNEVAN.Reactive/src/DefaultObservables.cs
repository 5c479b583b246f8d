using System;
using System.Reactive;
using System.Reactive.Linq;

namespace DORNEVAN.Reactive;

public static class DefaultObservables {
  public   static readonly IObservable<bool> True  = Observable.Return(true);
  public   static readonly IObservable<bool> False = Observable.Return(false);

  /// <summary>
  /// Emits one Unit, then completes.
  /// </summary>
  public static readonly IObservable<Unit>   Unit  = DefaultObservable<Unit>.Default;
}

public static class DefaultObservable<TResult> {
  public static IObservable<TResult> Empty { get; } = Observable.Empty<TResult>();
  public static IObservable<TResult> Never { get; } = Observable.Never<TResult>();
  /// <summary>
  /// Emits default(TResult) once, then completes; for reference types subscribers receive null
  /// despite the non-null annotation.
  /// </summary>
  public static IObservable<TResult> Default { get; } = Observable.Return(default(TResult)!);
}
