/*
 * Exposes Parent and gameObject, a RegisterParent method, and three parameterless void hooks.
 */
namespace UniRx
{
    public interface IPresenter
    {
        IPresenter Parent { get; }
        UnityEngine.GameObject gameObject { get; }
        void RegisterParent(IPresenter parent);
        void InitializeCore();
        void StartCapturePhase();
        void Awake();
    }
}
