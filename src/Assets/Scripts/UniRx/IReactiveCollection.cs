/*
 * List contract that is also a read-only reactive collection, adding Move between two indices.
 */
using System.Collections.Generic;

namespace UniRx
{
    // for Inspector supports
    public interface IReactiveCollection<T> : System.Collections.IEnumerable, IList<T>, ICollection<T>, System.Collections.Generic.IEnumerable<T>, IReadOnlyReactiveCollection<T>
    {
        void Move(int oldIndex, int newIndex);
    }
}
