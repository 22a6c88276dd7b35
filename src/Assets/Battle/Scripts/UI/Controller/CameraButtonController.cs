/*
 * Shows or hides every CameraMoveButton2 found under this object, however deeply nested.
 * GetComponentsInChildren without the includeInactive flag skips buttons on inactive objects.
 */
using UnityEngine;
using App.Scene.Battle.UI.Menu;
using App.Common;
using App.Api.EnumModel;
using App.Manager;
using App.Define;

namespace App.Scene.Battle.UI.Button
{
    public class CameraButtonController : MonoBehaviour
    {
		/**
		 * 表示 or 非表示
		 */
		public void Show(bool isShow)
		{
			var list = GetComponentsInChildren<CameraMoveButton2>();
			list.ForEach(x => x.Show(isShow));
		}
    }
}
