/*
 * Base for home page views that fade in and out with a TweenAlpha component added on demand. Show
 * activates the object and can fade alpha from 0 to 1 over 0.3 seconds. Hide can fade from 1 to 0,
 * and it deactivates the object only once that fade completes. The isAnimate flag lets a call get
 * past the early-return guards while a fade is running, so a Show can interrupt a pending Hide and
 * the reverse.
 */
namespace App.View.Home.PageView
{
    using System.Linq;
    using Common;
    using UnityEngine;

    internal abstract class PageViewBase : MonoBehaviour
    {
        private bool isAnimate;

        protected PageViewBase()
        {
        }

        public void Show(bool animation = true)
        {
            // If the object is already visible and no fade is in progress, there is nothing to do.
            if (!isAnimate && gameObject.activeSelf) { return; }

            var tweenAlpha = gameObject.GetOrAddComponent<TweenAlpha>();
            tweenAlpha.gameObject.Stop();

            gameObject.SetActive(true);

            if (animation)
            {
                isAnimate = true;
                tweenAlpha.gameObject.Stop();
                tweenAlpha.ResetToBeginning();
                tweenAlpha.from = 0;
                tweenAlpha.to = 1;
                tweenAlpha.duration = 0.3f;
                // Without animation, alpha is not touched, so the page keeps whatever alpha the
                // tween last left.
                tweenAlpha.Play(false, () => { isAnimate = false; });
            }
        }

        public void Hide(bool animation = true)
        {
            if (!isAnimate && !gameObject.activeSelf) { return; }

            var tweenAlpha = gameObject.GetOrAddComponent<TweenAlpha>();
            tweenAlpha.gameObject.Stop();

            if (animation)
            {
                isAnimate = true;
                tweenAlpha.ResetToBeginning();
                tweenAlpha.from = 1;
                tweenAlpha.to = 0;
                tweenAlpha.duration = 0.3f;
                tweenAlpha.Play(false, () =>
                    {
                        isAnimate = false;
                        gameObject.SetActive(false);
                        // Alpha is reset to the start value after deactivation, so the next Show
                        // does not begin from a faded-out state.
                        tweenAlpha.ResetToBeginning();
                    });
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
