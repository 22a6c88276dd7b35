/*
 * Progress sink: Report receives each value of type T.
 */
namespace UniRx
{
    public interface IProgress<T>
    {
        void Report(T value);
    }
}
