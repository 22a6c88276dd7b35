/*
 * Push-source contract: Subscribe takes an observer and returns an IDisposable.
 */
namespace UniRx
{
    public interface IObservable<T>
    {
        System.IDisposable Subscribe(IObserver<T> observer);
    }
}
