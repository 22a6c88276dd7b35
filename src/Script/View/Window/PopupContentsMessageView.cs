/*
 * Creates a text block for a popup body. The prefab is instantiated at the scene root, not under a
 * parent, so a caller must move it into place, as PopupView.Show does with its contents argument.
 * The component returned is taken from the new root object.
 */
using App.Define.Resource;
using UnityEngine;

namespace App.View.Window
{
	/// <summary>
	/// ポップアップに載せる文章.
	/// </summary>
	public sealed class PopupContentsMessageView : MonoBehaviour
	{
		private enum Controls
		{
			[StringValue("Message")]
			Message,
		}

		private static readonly string PrefabPath = PrefabDirectoryPath.ViewWindow.StringValue() + typeof(PopupContentsMessageView).Name;

		/// <summary>
		/// 文章のビューを作る
		/// </summary>
		/// <param name="message">文章</param>
		/// <param name="isBackTextColor"><c>true</c>なら黒字、<c>false</c>なら白字</param>
		internal static PopupContentsMessageView CreateInstance(string message, bool isBackTextColor)
		{
			var go = Instantiate(Resources.Load<GameObject>(PrefabPath)) as GameObject;
			go.name = typeof(PopupContentsMessageView).Name;
			var label = go.GetChildComponent<UILabel>(Controls.Message);
			label.text = message;
			label.color = isBackTextColor ? Color.black : Color.white;
			return go.GetComponent<PopupContentsMessageView>();
		}
	}
}
