/// <summary>
/// カメラの動作ボタン処理<br/>
/// Operation button processing of the camera
/// </summary>

using UnityEngine;
using System.Collections;
using App.Scene.Battle.UI.Menu;
using App.Common;
using App.Scene.Battle.CameraBattle;
using App.Api.EnumModel;
using App.Manager;
using App.Define;

namespace App.Scene.Battle.UI.Button
{
    /// <summary>
    /// Camera rotation button that is held down. While the finger is down, LateUpdate starts one
    /// rotation burst at a time and repeats it on other room members through an RPC that carries
    /// bottonType.
    /// </summary>
    public class CameraMoveButton2 : Photon.MonoBehaviour
    {
		// バトルシーンカメラ 
        // Battle camera

        public int bottonType; // ボタンタイプ

        /// <summary>
        /// Set by OnPress: true while the finger is down, false on release.
        /// </summary>
        bool  isCanMove = false; // 動作可能判定

        Animator animator;

        // ボタン遷移表示用
        private bool isShow = true; //前回
        private const float ROTATE_READY_TIME = 0.2f;

        /** 回転回数 */
        public  const int ROTATE_LOOP = 10;
        /// <summary>
        /// Cleared for the length of a burst so LateUpdate cannot stack overlapping rotation
        /// coroutines.
        /// </summary>
        private bool isReadyRotate = true;

        void Awake()
        {
            animator = gameObject.GetComponent<Animator>();
        }

		void LateUpdate()
		{
            // Does nothing when not held, when a burst is still running, or when the camera is
            // under automatic movement.
            if(!isCanMove || !isReadyRotate ||
                Singleton<MasterController>.Instance.cameraController.GetSetMovementType() == CameraController.MovementType.Automatic)
            {
                return;
            }
            if(!Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine
            && !Singleton<MasterController>.Instance.IsDebugModeToPhoton)
            {
                return;
            }

            // A burst is 10 steps 0.02 s apart, about 0.2 s, so holding the button produces
            // back-to-back bursts. Other clients receive the button type to rotate the same way.
            StartCoroutine(CameraMoveButtonRotate());
            if(PhotonNetwork.inRoom)
            {
                Singleton<MasterController>.Instance.Photon.photonView.RPC("CameraMoveButtonRotate", PhotonTargets.Others, bottonType);
            }
		}

		private void OnPress(bool isPressed)
		{
            // 行動中のプレイヤーじゃない
            if(!Singleton<MasterController>.Instance.unitsController.GetActivePlayer().IsMine
            && !Singleton<MasterController>.Instance.IsDebugModeToPhoton)
            {
                return;
            }

            isCanMove = isPressed;

            // The skill buttons are hidden while the camera button is held and shown again on
            // release.
            Singleton<MasterController>.Instance.battleUIController.FooterTopController.SkillsController.Show(!isPressed);
		}

        /**
         * カメラ移動
         */
		private IEnumerator Rotation()
	    {
            // Restarts the press animation from time 0 on every burst.
            animator.Play("camera_onpress", 0, 0f);
            isReadyRotate = false;

			for(int i=0; i< ROTATE_LOOP; i++)
			{
				// Passes the button type and the step count to the camera controller on every
				// step.
				Singleton<MasterController>.Instance.cameraController.Rotation(bottonType, ROTATE_LOOP);
				yield return new WaitForSeconds(0.02f);
			}
            isReadyRotate = true;
	    }

        /**
         * 表示 or 非表示
         */
        public void Show(bool isShow)
        {
            // 状態が既に同じ場合
            if(this.isShow == isShow)
            {
                return;
            }

            this.isShow = isShow;

            // 表示を変更
            if(!animator.enabled)
            {
                // The animator may have been disabled elsewhere; it is re-enabled so Play takes
                // effect.
                animator.enabled = true;
            }
            if(isShow)
            {
                animator.Play("camera_show");
            }
            else
            {
                animator.Play("camera_hide");
            }
        }

        /// <summary>
        /// LateUpdate starts this coroutine; it waits for Rotation to finish.
        /// </summary>
        public IEnumerator CameraMoveButtonRotate()
        {
            yield return StartCoroutine(Rotation());
        }
	}
}
