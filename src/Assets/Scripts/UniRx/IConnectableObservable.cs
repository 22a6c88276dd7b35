/*
 * An observable that adds a Connect method returning an IDisposable.
 */
namespace UniRx
{
    public interface IConnectableObservable<T> : IObservable<T>
    {
        System.IDisposable Connect();
    }
}
