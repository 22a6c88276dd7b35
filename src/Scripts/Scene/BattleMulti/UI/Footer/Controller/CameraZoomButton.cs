/*
 * Handles the zoom button. A press shows the zoom arrow and hides the skills panel; a release
 * plays the arrow's hide clip and shows the panel again. Show plays the button's own show or hide
 * clip. While the button is held, LateUpdate measures the vertical drag from the press point, with
 * a small dead zone.
 */
using UnityEngine;
using App.Common;
using App.Define;

namespace App.Scene.Battle.UI.Footer
{
    public class CameraZoomButton : MonoBehaviour
    {
        private bool isCanZoom;
        private float startY;
        private float deltaY; 
        private GameObject arrow;
        private Animator animator;
        private bool isShow = true;


        void LateUpdate()
        {
            if (!this.isCanZoom)
            {
                return;
            }

            deltaY = startY - Input.GetTouch(0).position.y;
            deltaY *= 0.0001f;
            if (Mathf.Abs(deltaY) <= 0.0015f)
                {
                deltaY = 0;
            }
        }  


        void Awake()
        {
            animator = GetComponent<Animator>();
            arrow = GameObject.Find("arrow_camera_zoom");
            // The arrow is found by name in the scene, so Awake needs an object named
            // arrow_camera_zoom to exist.
            arrow.SetActive(false);
        }

        void OnPress(bool isPressed)
        {
            this.isCanZoom = isPressed;
            if (isPressed)
            {
                this.arrow.SetActive(true);
                startY = Input.GetTouch(0).position.y;
                animator.Play("arrow_camera_zoom_show");
            }
            else
            {
                animator.Play("arrow_camera_zoom_hide");
            }
            Singleton<MasterController>.Instance.battleUIController.FooterTopController.SkillsController.Show(!isPressed);
        }

        public void Show(bool isShow)
        {
            // A request for the state already shown is ignored, and the Animator is enabled first
            // so the clip can play.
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
                animator.Play("camera_zoom_show");
            }
            else
            {
                animator.Play("camera_zoom_hide");
            }
        }
    }
}
