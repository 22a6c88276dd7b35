/*
 * Writable reactive property: redeclares Value with new to add a setter.
 */
namespace UniRx
{
    public interface IReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IObservable<T>
    {
        new T Value { get; set; }
    }
}
