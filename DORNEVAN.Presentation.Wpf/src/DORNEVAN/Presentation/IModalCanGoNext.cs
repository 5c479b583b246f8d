using System;

namespace DORNEVAN.Presentation;

/// <summary>
/// A modal view that hands its view model's result to the caller that showed it.
/// </summary>
public interface IModalCanGoNext<out T>
{
    void SubscribeInplaceForCanGoNext(Action<T> subscription);
}
