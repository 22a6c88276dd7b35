/// <summary>
/// カメラピボットボタン処理<br/>
/// Camera pivot Button Process
/// </summary>
using UnityEngine;
using App.Define;
using App.Common;
using App.Manager;
using App.Api.EnumModel;

namespace App.Scene.Battle.UI.Button
{
	/// <summary>
	/// Toggles the camera between framing the active player (selected) and the centre view. Start
	/// marks it unselected, which also applies HeaderButton's black tint.
	/// </summary>
	public class CameraPivotButton : HeaderButton
	{
        private void Start()
        {
            Selected = false;
        }

		protected override void OnPressCall()
		{
			// The toggle runs first so SetUpCamera acts on the new state.
			Selected = !Selected;
			// カメラの位置セット
			SetUpCamera();
		}

		private void SetUpCamera()
		{
			if(Selected)
			{
				Singleton<MasterController>.Instance.cameraController.SetCameraActivePlayer();
				return;
			}
			Singleton<MasterController>.Instance.cameraController.SetCameraCenter();
		}	
	}
}
