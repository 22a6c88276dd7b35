/*
 * Plays the boss escape text animation once and then hides its own object. ShowBossEscapeView acts
 * only in the player phase, while the object is active and when isAnim is true. The coroutine
 * plays the child Animator's clip, waits two seconds, stops it and deactivates the object, so
 * later calls do nothing until something reactivates it.
 */
using System.Collections;
using UnityEngine;
using App.Common;
using App.Define.Battle;

namespace App.Scene.Battle.UI
{
    public class BossEscapeViewController : UnityEngine.MonoBehaviour
    {
        private const string ANIM_NAME = "boss_escape_text";

        private const float ANIM_TIME = 2.0f;

        private Animator bossEscapeAnim;

        private void Awake()
        {
            bossEscapeAnim = this.GetComponentInChildren<Animator>();   
        }

        /// <summary>
        /// BOSSエスケープメッセージ再生
        /// </summary>
        /// <param name="isAnim">アニメーションまで行うか。行わないならメッセージの中身のみ変更する</param>
        public void ShowBossEscapeView(bool isAnim = true)
        {
            if (Singleton<MasterController>.Instance.turnsController.gamePhase != GamePhase.Player)
            {
                return;
            }

            if (gameObject.activeSelf)
            {
                if (isAnim)//アニメーションを行う場合
                {
                    StartCoroutine(this.ShowEscapeBossAnim());
                }
            }
        }

        private IEnumerator ShowEscapeBossAnim()
        {
            // Nothing plays if Awake found no Animator among the children.
            if (bossEscapeAnim == null)
            {
                yield break;
            }
            bossEscapeAnim.Play(ANIM_NAME);

            yield return new WaitForSeconds(ANIM_TIME);

            bossEscapeAnim.Stop();

            gameObject.SetActive(false);
        }
    }
}
