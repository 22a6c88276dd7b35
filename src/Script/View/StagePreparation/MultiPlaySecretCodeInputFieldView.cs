/*
 * Displays one secret-code input field whose on state sets the sprite, input collider and gray-out
 * together, with the caption set from text or a localization key.
 */
using App.Localize;
using App.View.Common;
using UnityEngine;

namespace App.View.StagePreparation
{
	internal sealed class MultiPlaySecretCodeInputFieldView : MonoBehaviour
    {
        internal bool On
        {
            set
            {
                // Turning it off swaps the sprite, stops input and grays the field out, all from
                // one value.
                GetComponent<UISprite>().spriteName = value ? "room_key_win_on" : "room_key_win_off";
                IsInput = value;
                this.SetGrayOut(!value);
            }
        }

        /// <summary>
        /// Input is blocked by disabling the BoxCollider2D; if there is none, nothing is done.
        /// </summary>
        internal bool IsInput
        {
            set
            {
                var collider = GetComponent<BoxCollider2D>();
                if (collider != null)
                {
                    collider.enabled = value;
                }
            }
        }

        internal string Label
        {
            set
            {
                this.GetChildComponent<UILabel>(Controls.Label).text = value;
            }
        }

        internal LocalizationKey LabelKey
        {
            set
            {
                Label = MonsumLocalization.Get(value);
            }
        }

        private enum Controls
        {
            [StringValue("Label")] Label
        }
    }
}
