/*
 * Keeps one row per key in an NGUI grid. SetRow clones the row template the first time a key
 * appears and names the clone and its label after the key. For a key already present, it restarts
 * that row's fade instead. FadeOutComplete drops the key and destroys the row, and both methods
 * re-lay out the grid afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Common;

namespace App.Scene.Battle.UI
{
    public class AbilityLabelController : UnityEngine.MonoBehaviour
    {

        [SerializeField]
        private UIGrid abilityGrid;

        [SerializeField]
        private GameObject rowObj;

        [SerializeField]
        private TweenScale tweenFadeIn;

        [SerializeField]
        private TweenScale tweenFadeOut;

        List<string> rowKeys = new List<string>();

        public void SetRow(string key)
        {
            var rowsWithSameKey = ALBELORUnityEx.GetChilds(abilityGrid)
                .Where(x => x.name == key)
                .ToArray();

            // When the key already exists, the else branch restarts the second TweenAlpha on the
            // first matching row, so each row template needs at least two TweenAlpha components.
            if (rowsWithSameKey.IsEmpty())
            {
                // 初回
                // 再生成
                GameObject rowAdd = NGUITools.AddChild(abilityGrid.gameObject, rowObj);
                rowAdd.SetActive(true);

                //キーをオブジェクト名にセット
                rowAdd.name = key;
                //テキストをラベルにセット
                rowAdd.GetComponentInChildren<UILabel>().text = key;
                rowKeys.Add(key);
            }
            else
            {
                // リセット
                rowsWithSameKey[0].GetComponents<TweenAlpha>()[1].ResetToBeginning();
            }
            abilityGrid.Reposition();
        
        }
        public void FadeOutComplete(GameObject obj)
        {
            rowKeys.Remove(obj.name);
            Destroy(obj);
            abilityGrid.Reposition();
        }
    }
}
