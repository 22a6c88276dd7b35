/*
 * Animates a UISlider toward a clamped value with iTween, using an optional barAnimation object as
 * a trailing layer. SetValueBar picks the direction from the previous value: decreases snap the
 * slider and shrink barAnimation, and increases tween the slider through OnUpdate. StopAnimation
 * and OnComplete settle both at the target.
 */
using System.Collections;
using App.Common;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class BarController : MonoBehaviour
    {
        [SerializeField] protected UILabel label;

        protected float currentValue;
        private DirectionBar directionBar;

        [HeaderAttribute("References")] [SerializeField]
        protected UISlider slider;

        [SerializeField] protected GameObject barAnimation;

        private float previousValue;

        public float timeAnimation = 1f;

        private float toSliderValue;

        public int maxValue { get; set; }
        public bool IsAnimating { get; protected set; }

        public virtual void InitData(int maxValue, float currentValue = 0f, bool animation = true)
        {
            this.maxValue = maxValue;
            IsAnimating = false;

            this.currentValue = currentValue;
            // Seeding previousValue this way sends the first SetValueBar down the decrease branch,
            // so the slider snaps to the value rather than tweening to it.
            previousValue = currentValue;

            SetValueBar(this.currentValue, animation);
        }

        public virtual void SetValueBar(float value, bool animation = true)
        {
            if (IsAnimating)
            {
                StopAnimation();
            }

            currentValue = value;
            currentValue = Mathf.Clamp(currentValue, 0, maxValue);
            // Example: with maxValue 200, a value of 250 clamps to 200 for a fraction of 1, and a
            // value of 50 gives 0.25.
            toSliderValue = Mathf.Clamp01(currentValue / maxValue);

            // if value <= previousValue => animation on barAnimation
            // else  => animation on slider bar
            if (value <= previousValue)
            {
                // The slider jumps at once and barAnimation shrinks behind it; a NaN ratio, as
                // with 0 over 0, shows the bar full.
                slider.value = !float.IsNaN(currentValue / maxValue) ? toSliderValue : 1;
                PlayAnimationDown();
            }
            else
            {
                // PlayAnimationUp reads slider.value as the tween start, so it must run before the
                // next line overwrites it.
                PlayAnimationUp();
                slider.value = !float.IsNaN(currentValue / maxValue) ? toSliderValue : 1;
            }

            if (!animation)
            {
                StopAnimation();
            }

            // The raw, unclamped value is stored for the next direction test.
            previousValue = value;
        }

        private void PlayAnimationDown()
        {
            if (barAnimation == null)
            {
                return;
            }

            var param = new Hashtable();
            param.Add("scale", new Vector3(slider.value, barAnimation.transform.localScale.y, barAnimation.transform.localScale.z));
            param.Add("time", timeAnimation);
            param.Add("easetype", iTween.EaseType.linear);
            // iTween calls OnComplete and OnUpdate by name on this GameObject, so those methods
            // must keep these names.
            param.Add("oncomplete", "OnComplete");
            param.Add("oncompletetarget", gameObject);

            IsAnimating = true;
            directionBar = DirectionBar.down;
            iTween.ScaleTo(barAnimation, param);
        }

        private void PlayAnimationUp()
        {
            if (barAnimation == null)
            {
                return;
            }

            var param = new Hashtable();
            param.Add("time", timeAnimation);
            param.Add("from", slider.value);
            param.Add("to", toSliderValue);
            param.Add("easetype", iTween.EaseType.linear);
            param.Add("oncomplete", "OnComplete");
            param.Add("oncompletetarget", gameObject);
            param.Add("onupdate", "OnUpdate");
            param.Add("onupdatetarget", gameObject);

            IsAnimating = true;
            directionBar = DirectionBar.up;
            iTween.ValueTo(barAnimation, param);
        }
        
        public void StopAnimation()
        {
            if (barAnimation == null)
            {
                return;
            }

            iTween.Stop(barAnimation);

            barAnimation.transform.localScale = new Vector3(toSliderValue, barAnimation.transform.localScale.y, barAnimation.transform.localScale.z);

            if (directionBar == DirectionBar.up)
            {
                slider.value = toSliderValue;
            }

            IsAnimating = false;
        }

        private void OnComplete()
        {
            IsAnimating = false;

            // A value tween leaves barAnimation's scale alone, so after an increase the scale is
            // matched to the target here.
            if (directionBar == DirectionBar.up && barAnimation != null)
            {
                barAnimation.transform.localScale = new Vector3(toSliderValue, barAnimation.transform.localScale.y, barAnimation.transform.localScale.z);
            }
        }

        private void OnUpdate(float value)
        {
            slider.value = value;
        }

        /// <summary>
        /// Shows text such as 50/200; BarController itself does not call this.
        /// </summary>
        protected virtual void SetText()
        {
            label.text = string.Format("{0}/{1}", currentValue, maxValue);
        }

        /// <summary>
        /// Remembers the last tween so StopAnimation and OnComplete know whether the slider still
        /// needs snapping.
        /// </summary>
        private enum DirectionBar
        {
            up,
            down
        }
    }
}
