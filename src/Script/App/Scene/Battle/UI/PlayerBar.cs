/*
 * A bar that updates its fill, foreground sprite and text together. SetValueBarPlayer calls the
 * base SetValueBar, then picks a sprite from the slider fraction and writes the current/max label.
 */
using App.Common;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class PlayerBar : BarController
    {
        [SerializeField]
        private UISprite barForeground;

        [SerializeField]
        private GameObject blinckEffect;

        public override void InitData(int maxValue, float currentValue = 0, bool animation = true)
        {
            this.maxValue = maxValue;
            IsAnimating = false;

            this.currentValue = currentValue;

            // Goes through SetValueBarPlayer so the sprite and label are set on init too.
            SetValueBarPlayer(this.currentValue, false);
        }

        public void SetValueBarPlayer(float value, bool showEffect = true)
        {
            base.SetValueBar(value);
            ChangeSpriteBar();
            SetText();
        }

        private void ChangeSpriteBar()
        {
            // Example: fractions 0.1, 0.3 and 0.7 pick hp_re, hp_ye and hp_gr, and only a full 1
            // turns the blink effect on.
            if (slider.value < 0.2f)
            {
                blinckEffect.SetActive(false);
                barForeground.spriteName = "hp_re";
            }
            else if (slider.value < 0.5f)
            {
                blinckEffect.SetActive(false);
                barForeground.spriteName = "hp_ye";
            }
            else
            {
                barForeground.spriteName = "hp_gr";
                if (slider.value == 1f)
                    blinckEffect.SetActive(true);
                else
                    blinckEffect.SetActive(false);
            }
        }
    }
}
