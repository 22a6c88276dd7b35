/*
 * Forces a fixed setup onto a UI camera object whenever Unity validates it in the editor.
 * OnValidate calls Init, which moves the object to the origin, puts it and its children on the UI
 * layer, and overwrites the Camera and UICamera settings with constants. Because these values are
 * reassigned on every validation, Inspector edits to them do not persist. The object must carry
 * both a Camera and a UICamera component, since Init uses what GetComponent returns without
 * checking for null.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using App.Define;

namespace App.Scene.Common
{
    sealed class MonsumUICamera : MonoBehaviour
    {
        // unityメソッド

        void OnValidate()
        {
            Init();
        }

        // 共通メソッド

        void Init()
        {
            gameObject.tag   = Tags.CameraUI.StringValue();
            gameObject.SetLayerRecursive(LayerMask.NameToLayer(Layers.UI.StringValue()));
            gameObject.transform.position = Vector3.zero;
            gameObject.transform.rotation = Quaternion.Euler(Vector3.zero);
            Camera camera = gameObject.GetComponent<Camera>();
            camera.tag               = Tags.MainCamera.StringValue();
            camera.clearFlags        = CameraClearFlags.SolidColor;
            camera.backgroundColor   = Color.black;
            // 描画するLayerの計算
            camera.cullingMask       = 1 << LayerMask.NameToLayer(Layers.UI.StringValue());
            camera.orthographic      = true;
            camera.orthographicSize  = 1F;
            // The negative near plane with far at 10 keeps anything from z -10 to 10 in view, so
            // widgets slightly in front of or behind the origin are still drawn. An
            // orthographicSize of 1 makes the view two units tall.
            camera.nearClipPlane     = -10F;
            camera.farClipPlane      = 10F;
            camera.rect              = new Rect(0, 0, 1, 1);
            camera.depth             = 0F;
            camera.renderingPath     = RenderingPath.UsePlayerSettings;
            camera.useOcclusionCulling = true;
            camera.hdr               = false;

            // As with Camera above, a missing UICamera component makes the following assignments
            // throw.
            var uiCamera                = gameObject.GetComponent<UICamera>();
            uiCamera.eventType          = UICamera.EventType.UI_2D;
            uiCamera.eventReceiverMask  = LayerMask.NameToLayer(Layers.Everything.StringValue());
            uiCamera.eventsGoToColliders = false;
            uiCamera.debug              = false;
            uiCamera.commandClick       = true;
            uiCamera.allowMultiTouch    = true;
            uiCamera.autoHideCursor     = true;
            uiCamera.stickyTooltip      = true;
            uiCamera.longPressTooltip   = false;
            uiCamera.tooltipDelay       = 1F;
            uiCamera.rangeDistance      = -1F;
            uiCamera.useMouse           = true;
            uiCamera.useTouch           = true;
            uiCamera.useKeyboard        = true;
            uiCamera.useController      = true;
            // The mouse drag threshold is 4 and the touch drag threshold is 40, so a finger must
            // move farther than a mouse before a press counts as a drag.
            uiCamera.mouseDragThreshold = 4F;
            uiCamera.mouseClickThreshold = 10F;
            uiCamera.touchDragThreshold = 40F;
            uiCamera.touchClickThreshold = 40F;
            uiCamera.horizontalAxisName = "Horizontal";
            uiCamera.verticalAxisName   = "Vertical";
            uiCamera.scrollAxisName     = "Mouse ScrollWheel";
            uiCamera.submitKey0         = KeyCode.Return;
            uiCamera.submitKey1         = KeyCode.JoystickButton0;
            uiCamera.cancelKey0         = KeyCode.Escape;
            uiCamera.cancelKey1         = KeyCode.JoystickButton1;
        }
    }
}
