namespace UniRx
{
    /// <summary>
    /// Like IObservable here, this is not System.IObserver&lt;T&gt;.
    /// </summary>
    public interface IObserver<T>
    {
        void OnCompleted();
        void OnError(System.Exception error);
        void OnNext(T value);
    }

    // special interface to allow conditional execution with try model(e.g.Exception safe).
    public interface IObserver<TValue, TResult>
    {
        /// <summary>
        /// Each callback returns TResult instead of void, so the caller gets a value back from
        /// every notification.
        /// </summary>
        TResult OnNext(TValue value);
        TResult OnError(System.Exception exception);
        TResult OnCompleted();
    }

    // internal use for operator authors
    public interface IOptimizedObservable<T> : IObservable<T>
    {
        // on SubscribeOn set true
        // if true, must execute schedule.Schedule(Subscribe) else execute immediately.
        // schedule.Schedule(Subscribe) => Subscribing wrapped by ScheduledObservable(SubscribeOnObservable is also an ScheduledObservable) will not override CurrentThread.
        // And inner schedule.Schedule overrides outer scheduling.
        bool IsRequiredSubscribeOnCurrentThread();
    }
}
