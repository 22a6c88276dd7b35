/*
 * Shows a ModeStates break gauge. While the mode is off, the bar fills with point toward
 * RequireValue; while it is on, it tracks turnCount against turns_duration. Assigning Break
 * re-reads the gauge. FillValue enables the icon's TweenScale and the light and electric effects,
 * and Reset turns them off and redraws the bar.
 */
using App.Common;
using App.Scene.Battle.Combat;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class BreakBar : BarController
    {
        private ModeStates targetBreak;
        private GameObject breakIcon, lightEffect, electric;

        public ModeStates Break
        {
            get
            {
                return targetBreak;
            }

            set
            {
                targetBreak = value;
                SetValueBar();
            }
        }

        private enum Controls
        {
            [StringValue("break_icon")]
            BreakIcon,

            [StringValue("break_gage_light")]
            BreakGageLight,

            [StringValue("break_gage_electrical")]
            BreakGameElectric,
        }

        public void InitData(ModeStates @break)
        {
            targetBreak = @break;
            breakIcon = this.gameObject.FindChildGO(Controls.BreakIcon);
            lightEffect = this.gameObject.FindChildGO(Controls.BreakGageLight);
            electric = this.gameObject.FindChildGO(Controls.BreakGameElectric);
            // The base setup draws the point value first; it must follow the FindChildGO calls
            // because Reset below uses the found objects.
            base.InitData(@break.RequireValue, @break.point);

            Reset();
        }

        public void SetValueBar()
        {
            if (targetBreak.OnMode)
            {
                // maxValue is switched before drawing so the same bar serves both scales; for
                // example, turnCount 1 of turns_duration 3 fills a third.
                maxValue = targetBreak.ModeInfo.turns_duration;
                base.SetValueBar(targetBreak.turnCount);
            }
            else
            {
                maxValue = targetBreak.RequireValue;
                base.SetValueBar(targetBreak.point);
            }
        }

        public void FillValue()
        {
            var tweenScale = breakIcon.GetComponent<TweenScale>();
            tweenScale.enabled = true;
            lightEffect.SetActive(true);
            electric.SetActive(true);
        }

        public void Reset()
        {
            var tweenScale = breakIcon.GetComponent<TweenScale>();
            tweenScale.enabled = false;
            // Restores the icon's scale, which the TweenScale may have changed.
            breakIcon.transform.localScale = Vector3.one;
            lightEffect.SetActive(false);
            electric.SetActive(false);
            SetValueBar();
        }
    }
}
