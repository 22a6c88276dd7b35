/// <summary>
/// カメラ切り替えボタンの処理<br/>
/// The process of the camera of cutting change button
/// </summary>
using UnityEngine;
using App.Define;
using App.Common;
using App.Manager;

namespace App.Scene.Battle.UI.Button
{
	/// <summary>
	/// Header button that switches the battle camera mode when released.
	/// </summary>
	public class CameraChangeButton : HeaderButton
	{
		protected override void	OnPressCall()
		{
			Singleton<MasterController>.Instance.cameraController.ChangeCamera();
		}	
	}
}
