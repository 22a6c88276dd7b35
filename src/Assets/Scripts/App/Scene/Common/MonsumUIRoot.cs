/*
 * Pins the UI root object to fixed values each time Unity validates it in the editor. OnValidate
 * calls the virtual Init, which places the object and its children on the UI layer at the origin
 * and overwrites the UIRoot and UIPanel settings. Subclasses can override Init to change this.
 */
using UnityEngine;
using App.Define;
using UnityEngine.SceneManagement;

namespace App.Scene.Common
{
    public class MonsumUIRoot : MonoBehaviour
    {
        // unityメソッド

        void OnValidate()
        {
            Init();
        }

        // 共通メソッド

        protected virtual void Init()
        {
            // Nothing is changed while the active scene is named BattleScene, so in that scene the
            // Inspector values are kept.
            if(SceneManager.GetActiveScene().name == "BattleScene"){
                return;
            }
            gameObject.tag  = Tags.UIRoot.StringValue();
            gameObject.SetLayerRecursive(LayerMask.NameToLayer(Layers.UI.StringValue()));
            gameObject.transform.position   = Vector3.zero;
            gameObject.transform.rotation   = Quaternion.Euler(Vector3.zero);
            // UIRoot and UIPanel must both be on this object, because the GetComponent results are
            // used without a null check.
            UIRoot uiRoot                   = gameObject.GetComponent<UIRoot>();
            // Constrained scaling with fitWidth on and fitHeight off sizes the 640 by 1136 layout
            // so that its width fits the screen.
            uiRoot.scalingStyle             = UIRoot.Scaling.Constrained;
            uiRoot.manualWidth              = 640;
            uiRoot.manualHeight             = 1136;
            uiRoot.fitWidth                 = true;
            uiRoot.fitHeight                = false;
            UIPanel uiPanel                 = gameObject.GetComponent<UIPanel>();
            uiPanel.alpha                   = 1F;
            uiPanel.depth                   = 0;
            uiPanel.clipping                = UIDrawCall.Clipping.None;
            uiPanel.renderQueue             = UIPanel.RenderQueue.Automatic;
            uiPanel.sortingOrder            = 0;
            uiPanel.generateNormals         = false;
            uiPanel.cullWhileDragging       = true;
            uiPanel.softBorderPadding       = true;
            uiPanel.widgetsAreStatic        = false;
            uiPanel.showInPanelTool         = true;
        }
    }
}
