/*
 * Switches the Background child's sprite between an on and an off image.
 */
using App.Define.Resource;
using UnityEngine;

namespace App.View.StagePreparation
{
	internal sealed class MultiPlaySwitchButtonView : MonoBehaviour
    {
        internal bool On {
            set
            {
                // スプライトの大きさが異なるため、獲得したコンポーネントでスプライト設定を行わない
                this.GetChildComponent<UISprite>(Controls.Background).spriteName = value ? "room_limit_on" : "room_limit_off";
            }
        }

        private enum Controls
        {
            [StringValue("Background")] Background
        }

    }
}
