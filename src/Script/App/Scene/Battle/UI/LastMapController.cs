/*
 * Plays the last stage text animation once and then hides its own object. ShowLastMapText acts
 * only in the player phase, while the object is active and when isAnim is true. The coroutine
 * plays the child Animator's clip, waits 1.5 seconds, stops it and deactivates the object, so
 * later calls do nothing until it is reactivated.
 */
using System.Collections;
using UnityEngine;
using App.Common;
using App.Define.Battle;

namespace App.Scene.Battle.UI
{
    public class LastMapController : UnityEngine.MonoBehaviour
    {
        private const string ANIM_NAME = "last_stage";

        private const float ANIM_TIME = 1.5f;

        private Animator lastMapAnim;

        private void Awake()
        {
            lastMapAnim = this.GetComponentInChildren<Animator>();   
        }

        /// <summary>
        /// LASTメッセージ再生
        /// </summary>
        /// <param name="isAnim">アニメーションまで行うか。行わないならメッセージの中身のみ変更する</param>
        public void ShowLastMapText(bool isAnim = true)
        {
            if (Singleton<MasterController>.Instance.turnsController.gamePhase != GamePhase.Player)
            {
                return;
            }

            if (gameObject.activeSelf)
            {
                if (isAnim)//アニメーションを行う場合
                {
                    StartCoroutine(this.ShowLastMapAnim());
                }
            }
        }

        private IEnumerator ShowLastMapAnim()
        {
            // Nothing plays if Awake found no Animator among the children.
            if (lastMapAnim == null)
            {
                yield break;
            }
            lastMapAnim.Play(ANIM_NAME);

            yield return new WaitForSeconds(ANIM_TIME);

            lastMapAnim.Stop();

            gameObject.SetActive(false);
        }
    }
}
