/*
 * Turns a press and drag on this button into camera rotation, and a double tap into a camera
 * reset. OnPress records where the touch started, shows the rotate arrow and hides the skills
 * panel. While the button is held, LateUpdate rotates the camera each frame by the scaled offset
 * from that start. Show plays the button's own show or hide clip.
 */
using System.Collections;
using UnityEngine;
using App.Common;
using App.Define;

namespace App.Scene.Battle.UI.Footer
{
    public class CameraMoveButton : MonoBehaviour
    {
        private bool isCanMove;
        private bool isPress;
        private GameObject arrow;
        private Animator animator;
        private bool isShow = true;
        Vector2 startPos = Vector2.zero;
        Vector2 deltaPos = Vector2.zero;

        void LateUpdate()
        {
            if (!isCanMove)
            {
                return;
            }

            // The offset is measured from a fixed start point and applied every frame, so holding
            // the touch away from the start keeps the camera turning. At the 0.005 scale, the 0.15
            // dead zone is 30 pixels per axis; dragging 100 pixels right gives -0.5 in x, which
            // becomes a rotation of 0.5.
            deltaPos = startPos - Input.GetTouch(0).position;
            deltaPos *= 0.005f;
            if (Mathf.Abs(deltaPos.x) <= 0.15f)
            {
                deltaPos.x = 0;
            }
            if (Mathf.Abs(deltaPos.y) <= 0.15f)
            {
                deltaPos.y = 0;
            }
 
            if (deltaPos != Vector2.zero)
            {
                Singleton<MasterController>.Instance.cameraController.Rotation(-deltaPos);
            }
        }
    

        void Awake()
        {
            animator = GetComponent<Animator>();
            arrow = GameObject.Find("arrow_camera_rotate");
            arrow.SetActive(false);
        }

        void OnPress(bool isPressed)
        {
            this.isCanMove = isPressed;
            if (isPressed)
            {
                arrow.SetActive(true);
                // The start point is taken only at press time, so every later frame measures from
                // this position.
                startPos = Input.GetTouch(0).position;
                animator.Play("arrow_camera_rotate_show");
            }
            else
            {
                animator.Play("arrow_camera_rotate_hide");
            }
            Singleton<MasterController>.Instance.battleUIController.FooterTopController.SkillsController.Show(!isPressed);
        }

        IEnumerator Press()
        {
            this.isPress = true;
            yield return new WaitForSeconds(0.5f);
            this.isPress = false;
        }

        void OnClick()
        {
            // The first tap opens a half-second window, and a second tap inside it resets the
            // camera position.
            if (this.isPress)
            {
                this.isPress = false;
                Singleton<MasterController>.Instance.cameraController.SetCameraPosition();
            }
            else
            {
                StartCoroutine(this.Press());
            }
        }

        public void Show(bool isShow)
        {
            // A request for the state already shown is ignored, and the Animator is enabled before
            // a clip is played.
            if (this.isShow == isShow)
            {
                return;
            }
            this.isShow = isShow;
            if (!this.animator.enabled)
            {
                this.animator.enabled = true;
            }
            if (isShow)
            {
                animator.Play("camera_show");
            }
            else
            {
                animator.Play("camera_hide");
            }
        }
    }
}
