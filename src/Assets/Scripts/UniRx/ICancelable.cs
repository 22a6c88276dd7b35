/*
 * A disposable whose IsDisposed property exposes its disposed state to callers.
 */
namespace UniRx
{
    public interface ICancelable : System.IDisposable
    {
        bool IsDisposed { get; }
    }
}
