/*
 * Plays the configured sound effect when NGUI sends this object OnClick; PopupButton sets the
 * sound for each popup button.
 */
using App.Define;
using App.Manager;
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// ボタンを押した時に鳴らす効果音の設定.
    /// </summary>
    public class MonsumButtonSetting : MonoBehaviour
    {
        [SerializeField]
        private SEType _enterSeType = SEType.S0002Button;

        /// <summary>押した時の効果音</summary>
        public SEType EnterSeType
        {
            get { return this._enterSeType; }
            set { this._enterSeType = value; }
        }

        private void OnClick()
        {
            var button = this.GetComponent<UIButton>();
            // A UIButton that is present but disabled stays silent; an object with no UIButton
            // always plays the sound.
            if (button != null && !button.isEnabled) { return; }
            SoundManager.Instance.PlaySe(this.EnterSeType);
        }
    }
}
