/*
 * Shows one mission's description and, if the mission has an image, that image in a popup.
 * CreateInstance loads and instantiates the prefab, and the caller then assigns UserMissionInfo,
 * whose setter fills the controls. When the image name is null or empty, the texture is hidden and
 * the popup's bottom anchor moves to the description label, so the popup ends just below the text.
 */
using UnityEngine;
using UniRx;
using App.Manager;
using App.Define.Resource;
using App.Common;
using App.Api.DomainModel;
using App.Util;
using App.Localize;

namespace App.View.Mission {
    public sealed class MissionDetailPopupView : MonoBehaviour {

        /// <summary>
        /// The prefab is looked up by class name inside the mission view directory, so the asset
        /// must carry exactly this class's name.
        /// </summary>
        private static readonly string PrefabPath = PrefabDirectoryPath.ViewMission.StringValue() + typeof (MissionDetailPopupView).Name;

        private enum Controls {
            [StringValue ("Description")] Description,
            [StringValue ("Texture")] Texture,
        }

        internal UserMissionInfo UserMissionInfo {
            set {
                this.GetChildComponent<UILabel> (Controls.Description).text = value.description;
                UITexture texture = this.GetChildComponent<UITexture> (Controls.Texture);
                // 画像登録してないなら非表示にしていい感じにする
                if (string.IsNullOrEmpty (value.image)) {
                    texture.gameObject.SetActive (false);
                    UIWidget widget = this.GetComponent<UIWidget> ();
                    widget.bottomAnchor.target = ALBELORUnityEx.FindChildGO (this, Controls.Description).transform;
                    // Relative 0 with absolute -20 puts the popup's bottom edge 20 units below the
                    // description's bottom edge, closing the gap left by the hidden texture.
                    widget.bottomAnchor.Set (0f, -20f);
                    widget.ResetAndUpdateAnchors ();
                } else {
                    // The cached image is requested at the texture widget's current width and
                    // height.
                    texture.mainTexture = App.Data.Cache.MonsumCache.GetCacheImage (App.Data.Cache.CacheImageType.Mission, value.image, texture.width, texture.height);
                }

            }
        }

        internal static MissionDetailPopupView CreateInstance () {
            GameObject prefab = Resources.Load<GameObject> (PrefabPath);
            // The instance is created without a parent, so the caller has to place it in the UI
            // hierarchy.
            GameObject obj = Instantiate (prefab) as GameObject;
            obj.name = typeof (MissionDetailPopupView).Name;
            return obj.GetComponent<MissionDetailPopupView> ();
        }
    }
}
