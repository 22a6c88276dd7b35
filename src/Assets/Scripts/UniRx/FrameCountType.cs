/*
 * Three frame timings; Update is 0, so it is the default.
 */
namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }
}
