/*
 * Four count-change states; Increment has value 0, the enum default.
 */
namespace UniRx
{
    public enum CountChangedStatus
    {
        Increment,
        Decrement,
        Empty,
        Max
    }
}
