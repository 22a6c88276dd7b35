/*
 * Plays a special-skill cut-in. Init fills in the skill name and character picture, hides the
 * listed objects and starts the clip. CompleteAnimation hands control back to the active player's
 * AfterCutInScene, hides the cut-in and shows those objects again. PlaySound plays the cut-in
 * effect sound.
 */
using System.Collections;
using App.Api.EnumModel;
using App.Common;
using App.Define;
using App.Manager;
using UnityEngine;

namespace App.Scene.Battle.UI
{
    public class SpecialSkillAnimation : MonoBehaviour
    {
        [SerializeField] private UITexture character_texture;
        [SerializeField] private UILabel sp_name_label;
        [SerializeField] private Animator sp_animation;
        [SerializeField] private GameObject[] hiddenObjs;

        public void Init(string character_id, string sp_name)
        {
            gameObject.SetActive(true);
            // An empty name shows a fixed placeholder label instead.
            if (sp_name == string.Empty) sp_name_label.text = "名前無し";
            else sp_name_label.text = sp_name;
            var texture = UnitReferencesManager.Instance.GetUnit(character_id).specialSkillTexture;
            // Units without a special-skill texture fall back to their detail texture.
            if (texture == null) texture = UnitReferencesManager.Instance.GetUnit(character_id).detailTexture;
            character_texture.mainTexture = texture;
            sp_animation.Play("sb_anime");
            foreach (var obj in hiddenObjs)
            {
                obj.SetActive(false);
            }
            // gameObject was activated at the top of Init, so this coroutine can start.
            StartCoroutine(Refresh());
        }

        public void CompleteAnimation()
        {
            MasterController.Instance.unitsController.GetActivePlayer().AfterCutInScene();
            gameObject.SetActive(false);
            foreach (var obj in hiddenObjs)
            {
                obj.SetActive(true);
            }
        }

        public void PlaySound()
        {
            SoundManager.Instance.PlayBattleSe(SEType.S1016SbCutin);
        }

        //NGUIの表示がされない不具合が起こるので、強制的に更新コールを呼び出す(一瞬文字だけ表示はされなくなるので目立たない)
        IEnumerator Refresh()
        {
            // The parent is switched back on before the label, so the label comes back under an
            // active parent one frame after both were hidden.
            yield return new WaitForEndOfFrame();
            sp_name_label.gameObject.SetActive(false);
            sp_name_label.gameObject.transform.parent.gameObject.SetActive(false);
            yield return new WaitForEndOfFrame();
            sp_name_label.gameObject.transform.parent.gameObject.SetActive(true);
            sp_name_label.gameObject.SetActive(true);
        }
    }
}
