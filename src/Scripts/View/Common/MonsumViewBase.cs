/*
 * Base for views that stand outside a scene, such as NotifyView and PopupView. Each time the
 * object is enabled, it moves the whole hierarchy to the layer named by LayerType. When a UIPanel
 * is present, it also sets that panel's depth from PanelDepth.
 */
using App.Define;
using UnityEngine;

namespace App.View.Common
{
    /// <summary>
    /// シーンの外に単独で置かれる画面(ロード・ダイアログ・ポップアップ)の基底クラス.
    /// 有効になる度に自身のレイヤーとパネルの深度を設定する.
    /// </summary>
    public abstract class MonsumViewBase : MonoBehaviour
    {
        private const string ContainerPath = "Container";

        /// <summary>描画するレイヤー</summary>
        protected abstract Layers LayerType { get; }

        /// <summary>UIPanelの深度</summary>
        protected abstract int PanelDepth { get; }

        /// <summary>中身を入れるコンテナ</summary>
        public GameObject UiContainerGO
        {
            // Looked up on each read rather than cached.
            get { return this.FindChildGO(ContainerPath); }
        }

        protected void OnEnable()
        {
            this.gameObject.SetLayerRecursive(LayerMask.NameToLayer(this.LayerType.StringValue()));
            var panel = this.GetComponent<UIPanel>();
            if (panel != null) { panel.depth = this.PanelDepth; }
        }
    }
}
