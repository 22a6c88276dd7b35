/*
 * Publish takes a T; Receive<T> returns an observable of T values.
 */
namespace UniRx
{
    public interface IMessageBroker
    {
        void Publish<T>(T message);
        IObservable<T> Receive<T>();
    }
}
