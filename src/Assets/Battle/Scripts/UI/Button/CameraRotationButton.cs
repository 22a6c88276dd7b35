/// <summary>
/// カメラ回転ボタン処理<br/>
/// Camera rotation Button process
/// </summary>
using UnityEngine;
using App.Define;
using App.Common;
using App.Manager;
using App.Api.EnumModel;
using App.Scene.Battle.UI;

namespace App.Scene.Battle.UI.Button
{
	/// <summary>
	/// Header button that toggles its highlight and asks the touch-pull controller to rotate the
	/// camera.
	/// </summary>
	public class CameraRotationButton : HeaderButton
	{
		private PullTouchUIController pullTouchUIController;

        private void Start()
        {
            Selected = false;
            // Looks the controller up by the object name "pull_touch". If no such object exists,
            // Find returns null and GetComponent throws.
            pullTouchUIController = GameObject.Find("pull_touch").GetComponent<PullTouchUIController>();
        }

		protected override void	OnPressCall()
		{
			Selected = !Selected;
			pullTouchUIController.CameraRotation();
		}	
	}
}
