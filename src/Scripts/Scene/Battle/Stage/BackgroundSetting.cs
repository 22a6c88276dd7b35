/*
 * Shows one background child and one attribute child, chosen by the two enum fields and matched by
 * child name.
 */
using System;
using UnityEngine;
using App.Define.Battle;

namespace App.Scene.Battle.Stage
{
    /// <summary>
    /// ステージの背景の設定. 子の背景（"day"、"evening"、"night"）と属性の演出（"fire"、"water"、"thunder"）から
    /// 設定したものだけを表示する.
    /// </summary>
    public sealed class BackgroundSetting : MonoBehaviour
    {
        public BackgroundType backgroundType;
        public BackgroundAttributeType backgroundAttributeType;

        public void RefreshBackground()
        {
            // Names are compared exactly, case included, against enum member names. A child whose
            // name is in neither enum is left as it is, and a name found in both enums is judged
            // by BackgroundType.
            for (int i = 0; i < this.transform.childCount; i++)
            {
                GameObject child = this.transform.GetChild(i).gameObject;
                if (Enum.IsDefined(typeof(BackgroundType), child.name))
                {
                    child.SetActive(child.name == this.backgroundType.ToString());
                }
                else if (Enum.IsDefined(typeof(BackgroundAttributeType), child.name))
                {
                    child.SetActive(child.name == this.backgroundAttributeType.ToString());
                }
            }
        }
    }
}
