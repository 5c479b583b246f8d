/*
 * Lets an observer node ask its owning list to unlink it.
 */
namespace DORNEVAN.Reactive.Ui.Internal
{
    internal interface IObserverLinkedList<T>
    {
        void UnsubscribeNode(ObserverNode<T> node);
    }
}
