/*
 * Shows or hides the sling mask by playing its show or hide clip, but only in the player phase,
 * while the object is active and when isAnim is true. The isShow field remembers the last
 * requested state, so a repeated request is ignored, and both clips play from their start on layer
 * 0. Called with default arguments, the method asks to hide.
 */
using UnityEngine;
using App.Common;
using App.Define.Battle;

namespace App.Scene.Battle.UI
{
    public class SlingMaskController : UnityEngine.MonoBehaviour
    {
        private const string SHOW_ANIM_NAME = "sling_mask_show";
        private const string HIDE_ANIM_NAME = "sling_mask_hide";

        private const float ANIM_TIME = 1.0f;

        private Animator slingMaskAnim;
        bool isShow;

        private void Awake()
        {
            slingMaskAnim = this.GetComponent<Animator>();
            isShow = false;
        }

        /// <summary>
        /// Slingマスク表示非表示切り替え
        /// </summary>
        /// <param name="isAnim">アニメーションまで行うか。行わないならメッセージの中身のみ変更する</param>
        /// <param name="isShow">　true = 表示　false = 非表示　</param>
        public void ShowSlingMaskView(bool isAnim = true, bool isShow = false)
        {
            if (Singleton<MasterController>.Instance.turnsController.gamePhase != GamePhase.Player)
            {
                return;
            }

            if (gameObject.activeSelf)
            {
                if (isAnim)//アニメーションを行う場合
                {
                    this.ShowSlingMaskAnim(isShow);
                }
            }
        }

        private void ShowSlingMaskAnim(bool isShow)
        {
            // The field starts false in Awake, so a hide request is ignored until a show has been
            // played.
            if (slingMaskAnim == null || isShow == this.isShow)
            {
                return;
            }
            this.isShow = isShow;
            if (isShow)
            {
                slingMaskAnim.Play(SHOW_ANIM_NAME, 0, 0f);
            }
            else
            {
                slingMaskAnim.Play(HIDE_ANIM_NAME, 0, 0f);
            }
        }
    }
}
