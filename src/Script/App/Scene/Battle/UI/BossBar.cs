/*
 * A bar that, after the base setup, colours its background and foreground sprites from colorBars,
 * indexed by mapManager.RemainBossNum.
 */
using App.Common;
using App.Scene.Battle.Combat;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class BossBar : BarController
    {
        [HeaderAttribute("Settings Boss")]
        [SerializeField]
        private Color[] colorBars;

        [HeaderAttribute("References")]
        [SerializeField]
        private UISprite foreGroundSpriteBar, backgroundSpriteBar;

        public override void InitData(int maxValue, float currentValue = 0f, bool animation = false)
        {
            base.InitData(maxValue, currentValue, animation);
            SetColorBars(App.Common.Singleton<MasterController>.Instance.mapManager.RemainBossNum);
        }

        private void SetColorBars(int indexBar)
        {
            // Needs two adjacent entries: with 3 colours, index 1 uses colours 1 and 2, while an
            // index of 2 or more leaves the colours unchanged.
            if (indexBar < colorBars.Length - 1)
            {
                backgroundSpriteBar.color = colorBars[indexBar];
                foreGroundSpriteBar.color = colorBars[indexBar + 1];
            }
        }
    }
}
