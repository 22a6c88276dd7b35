/*
 * Shows a stamp sprite with a one-shot animation. Show sets the sprite, plays a sound and restarts
 * the clip. Disabling the object stops the clip and blanks the sprite, so the next show starts
 * empty.
 */
using System.Collections;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class StampView : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("stamp")] Stamp,
        }

        private const float ShowStampSecond = 2f;
        private const float DurationAlpha = .1f;

        private const string StampViewAnimationName = "stamp_view";
        /// <summary>
        /// The Animator is looked up on the child tied to Controls.Stamp on every access rather
        /// than cached.
        /// </summary>
        private Animator animator { get { return this.GetChildComponent<Animator>(Controls.Stamp); } }
        private void OnDisable()
        {
            animator.Stop();
            this.GetChildComponent<UISprite>(Controls.Stamp).spriteName = string.Empty;
        }

        public IEnumerator Show(string stampName)
        {
            var currentAnimatorState = animator.GetCurrentAnimatorStateInfo(0);
            // A new stamp is taken only when the stamp clip is not playing or has reached its end
            // (normalizedTime of 1 or more); a stamp that arrives mid-animation is dropped, not
            // queued.
            if (!currentAnimatorState.IsName(StampViewAnimationName)
                || animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                this.GetChildComponent<UISprite>(Controls.Stamp).spriteName = stampName;

                App.Common.Singleton<App.Manager.SoundManager>.Instance.PlaySe(App.Define.SEType.S1025ShowStamp);
                animator.Play(StampViewAnimationName, 0, 0);
            }
            // All the work is done synchronously, so the coroutine ends at once.
            yield break;
        }
    }
}
