/*
 * A read-only pair of an event's sender and its event arguments.
 */
namespace UniRx
{
    public interface IEventPattern<TSender, TEventArgs>
    {
        TSender Sender { get; }
        TEventArgs EventArgs { get; }
    }
}
