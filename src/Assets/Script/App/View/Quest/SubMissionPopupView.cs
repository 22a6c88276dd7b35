/*
 * Fills a prefab-based popup with sub-mission entries, each shown as a star sprite for achievement
 * and a name label. CreateInstance loads and instantiates the prefab and returns its component,
 * and the caller then assigns SubmissionInfos, whose setter writes the entries into three fixed
 * slots.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define.Resource;
using App.Localize;
using UnityEngine;

namespace App.View.Quest {
    /// <summary>
    /// サブミッションポップアップビュー
    /// </summary>
    sealed class SubMissionPopupView : MonoBehaviour {
        /// <summary>
        /// Prefabパス
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewQuest.StringValue() + typeof(SubMissionPopupView).Name;

        /// <summary>
        /// Controls
        /// </summary>
        private enum Controls {
            [StringValue("Grid/1/Star")]
            Star1,
            [StringValue("Grid/1/Label")]
            Label1,
            [StringValue("Grid/2/Star")]
            Star2,
            [StringValue("Grid/2/Label")]
            Label2,
            [StringValue("Grid/3/Star")]
            Star3,
            [StringValue("Grid/3/Label")]
            Label3
        }

        /// <summary>
        /// サブミッション情報
        /// </summary>
        internal SubMissionInfo[] SubmissionInfos {
            set {
                // Index 0 fills slot 1 and index 1 fills slot 2; every index from 2 upward writes
                // to slot 3.
                value.ForEachWithIndex((x, i) => {
                    UISprite star;
                    UILabel label;
                    if (i == 0) {
                        star = this.GetChildComponent<UISprite>(Controls.Star1);
                        label = this.GetChildComponent<UILabel>(Controls.Label1);
                    } else if (i == 1) {
                        star = this.GetChildComponent<UISprite>(Controls.Star2);
                        label = this.GetChildComponent<UILabel>(Controls.Label2);
                    } else {
                        star = this.GetChildComponent<UISprite>(Controls.Star3);
                        label = this.GetChildComponent<UILabel>(Controls.Label3);
                    }
                    // An achieved mission shows the lit star sprite, any other the unlit one.
                    star.spriteName = x.acheive_flag ? "millionstar_on" : "millionstar_off";
                    label.text = x.name;
                });
            }
        }

        /// <summary>
        /// Instantiate
        /// </summary>
        internal static SubMissionPopupView CreateInstance() {
            var prefab = (GameObject)Resources.Load(PrefabPath);
            var go = (GameObject)GameObject.Instantiate(prefab);
            // Renamed so the instance does not keep Unity's "(Clone)" suffix.
            go.name = typeof(SubMissionPopupView).Name;
            return go.GetComponent<SubMissionPopupView>();
        }
    }
}
