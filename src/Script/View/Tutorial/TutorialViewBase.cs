/*
 * Base view for tutorial steps that drives a fixed child hierarchy: a touch blocker, a back panel,
 * a container of highlight controls and an animated finger. SetUpHighlight is the main path. It
 * blocks touches, fades in the finger, activates the tapped control inside the container, moves it
 * over the real control and points the finger at the target. The first click on that control
 * undoes all of this and reports the step through OnComplete. Each fade-in sets the widget's alpha
 * to 0 and restarts its TweenAlpha from the beginning.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace App.View.Tutorial
{
    public class TutorialViewBase : MonoBehaviour
    {
        private enum Controls
        {
            [StringValue("PanelFinger/Finger")] Finger,
            [StringValue("PanelFinger/Finger/effect")] FingerEffect,
            [StringValue("PanelFinger/Finger/finger")] FingerIcon,
            [StringValue("PanelBack")] PanelBack,
            [StringValue("Panel")] Panel,
            [StringValue("Panel/TouchBlocker")] TouchBlocker,
            [StringValue("Panel/Container")] Container
        }

        /// <summary>
        /// SetUpHighlight calls this with the step and a null payload, so it must be assigned
        /// before the click arrives.
        /// </summary>
        public Action<TutorialSteps, object> OnComplete { get; set; }

        /// <summary>
        /// Setting true restarts the fade-in from alpha 0 on every call; setting false only
        /// deactivates the blocker.
        /// </summary>
        protected bool IsShowTouchBlocker
        {
            set
            {
                this.FindChildGO(Controls.TouchBlocker).SetActive(value);
                if (value)
                {
                    this.GetChildComponent<UIWidget>(Controls.TouchBlocker).alpha = 0;
                    this.GetChildComponent<TweenAlpha>(Controls.TouchBlocker).ResetToBeginning();
                    this.GetChildComponent<TweenAlpha>(Controls.TouchBlocker).PlayForward();
                }
            }
        }

        protected bool IsShowPanelBack
        {
            set { this.FindChildGO(Controls.PanelBack).SetActive(value); }
        }

        /// <summary>
        /// Each direct child of Container stays active only if it is in the assigned array. Null
        /// hides every child and skips the fade-in.
        /// </summary>
        protected GameObject[] HighlightControls
        {
            set
            {
                GameObject container = this.FindChildGO(Controls.Container);
                container.GetChilds().ForEach(x => x.SetActive(value != null && value.Contains(x)));
                if (value != null)
                {
                    this.GetChildComponent<UIWidget>(Controls.Container).alpha = 0;
                    this.GetChildComponent<TweenAlpha>(Controls.Container).ResetToBeginning();
                    this.GetChildComponent<TweenAlpha>(Controls.Container).PlayForward();
                }
            }
        }

        /// <summary>
        /// With a fade-in the finger starts at alpha 0 and tweens in; without one it shows at full
        /// alpha. The effect is always switched off first and, if requested, switched back on after
        /// 0.2 seconds, so repeated calls restart it.
        /// </summary>
        protected void SetFingerVisibiity(bool isShowFinger, bool isShowEffect, bool needFingerFadeIn = true)
        {
            this.FindChildGO(Controls.Finger).SetActive(isShowFinger);
            if (isShowFinger)
            {
                this.GetChildComponent<UIWidget>(Controls.Finger).alpha = needFingerFadeIn ? 0 : 1;
                if (needFingerFadeIn)
                {
                    this.GetChildComponent<TweenAlpha>(Controls.Finger).ResetToBeginning();
                    this.GetChildComponent<TweenAlpha>(Controls.Finger).PlayForward();
                }
            }

            this.FindChildGO(Controls.FingerEffect).SetActive(false);
            if (isShowEffect)
            {
                this.RunAfterDelay(() => this.FindChildGO(Controls.FingerEffect).SetActive(true), 0.2f);
            }
        }

        /// <summary>
        /// tap is expected to be a direct child of Container, because HighlightControls only
        /// activates children of Container.
        /// </summary>
        protected void SetUpHighlight(TutorialSteps step, Transform tap, Transform tapOrigin, Transform fingerTarget,
            FingerDimensions dimension, bool handleOnClick = true)
        {
            IsShowTouchBlocker = true;

            SetFingerVisibiity(true, true);
            HighlightControls = new GameObject[] {tap.gameObject};
            // This converts the real control's world position into this view's local space so that
            // the highlight copy sits over it.
            tap.localPosition = transform.InverseTransformPoint(tapOrigin.position);

            SetFingerPosition(fingerTarget.position, dimension, Vector3.zero);

            if (handleOnClick)
            {
                // First() limits completion to the first click. AddTo(this) ties the
                // subscription's lifetime to this component.
                tap.GetComponent<UIButton>().OnClickAsObservable().First()
                    .Subscribe(_ =>
                    {
                        // Only these three steps also hide the back panel; every other step leaves
                        // it as it was.
                        if (step == TutorialSteps.TapExecuteFriendGachaOnce ||
                            step == TutorialSteps.TapBtnStartSyntesis ||
                            step == TutorialSteps.TapJobChangeExecute)
                        {
                            IsShowPanelBack = false;
                        }
                        IsShowTouchBlocker = false;
                        SetFingerVisibiity(false, false);
                        HighlightControls = null;
                        OnComplete.Invoke(step, null);
                    }).AddTo(this);
            }
        }

        /// <summary>
        /// The finger root goes onto the target, and the icon is offset 100 units straight out
        /// (80,80 diagonally) and rotated to point back at it. Any other dimension value keeps the
        /// icon's previous offset. For example, Right with add (10,0) places the icon at (110,0),
        /// and the tween's to becomes ((110,0)+(10,0))/2 = (60,0), so it moves toward the target.
        /// The method returns the icon's world position.
        /// </summary>
        protected Vector3 SetFingerPosition(Vector3 position, FingerDimensions dimension, Vector3 add)
        {
            Transform finger = this.FindChild(Controls.Finger);
            finger.localPosition = transform.InverseTransformPoint(position);
            Transform fingerIcon = this.FindChild(Controls.FingerIcon);
            switch (dimension)
            {
                case FingerDimensions.Top:
                    fingerIcon.transform.localPosition = new Vector3(0, 100);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, 180);
                    break;
                case FingerDimensions.TopRight:
                    fingerIcon.transform.localPosition = new Vector3(80, 80);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, 125);
                    break;
                case FingerDimensions.Right:
                    fingerIcon.transform.localPosition = new Vector3(100, 0);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, 90);
                    break;
                case FingerDimensions.BottomRight:
                    fingerIcon.transform.localPosition = new Vector3(80, -80);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, 45);
                    break;
                case FingerDimensions.Bottom:
                    fingerIcon.transform.localPosition = new Vector3(0, -100);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, 0);
                    break;
                case FingerDimensions.BottomLeft:
                    fingerIcon.transform.localPosition = new Vector3(-80, -80);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, -45);
                    break;
                case FingerDimensions.Left:
                    fingerIcon.transform.localPosition = new Vector3(-100, 0);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, -90);
                    break;
                case FingerDimensions.TopLeft:
                    fingerIcon.transform.localPosition = new Vector3(-80, 80);
                    fingerIcon.transform.localEulerAngles = new Vector3(0, 0, -125);
                    break;
            }
            fingerIcon.transform.localPosition += add;
            TweenPosition tweenPosition = fingerIcon.GetComponent<TweenPosition>();
            tweenPosition.from = fingerIcon.transform.localPosition;
            tweenPosition.to = (fingerIcon.transform.localPosition + add + Vector3.zero) / 2f;
            return fingerIcon.transform.position;
        }
    }
}
