/*
 * Builds one popup button from a PopupButtonInfo under a given parent. It clones the prefab there
 * and fills the label, background sprite and click sound. It greys the button out when it is
 * disabled and wires its click to the info's OnClick. PopupView calls it once for each button it
 * lays out.
 */
using App.Define.Resource;
using App.View.Common;
using UniRx;
using UnityEngine;

namespace App.View.Window
{
	/// <summary>
	/// ポップアップのボタン.
	/// </summary>
	public sealed class PopupButton : MonoBehaviour
	{
		private enum Controls
		{
			[StringValue("Label")]
			Label,
			[StringValue("Background")]
			Background,
		}

		private static readonly string PrefabPath = PrefabDirectoryPath.ViewWindow.StringValue() + typeof(PopupButton).Name;

		/// <summary>
		/// 親の下にボタンを作る。押すとinfoのOnClickを呼ぶ
		/// </summary>
		internal static PopupButton CreateInstance(GameObject parent, PopupButtonInfo info)
		{
			var go = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
			go.name = info.ButtonBgType.ToString();
			go.GetChildComponent<UILabel>(Controls.Label).text = info.Title;
			go.GetChildComponent<UISprite>(Controls.Background).spriteName = info.SpriteName;
			go.GetComponent<MonsumButtonSetting>().EnterSeType = info.SEType;

			var view = go.GetComponent<PopupButton>();
			var button = go.GetComponent<UIButton>();
			// A disabled button stays visible but is greyed and cannot be pressed.
			if (info.IsDisable)
			{
				button.isEnabled = false;
				go.SetGrayOut(true);
			}
			// The subscription is added to the view, so it ends when the button object is
			// destroyed; a null OnClick makes a press do nothing beyond the button's own effects.
			button.OnClickAsObservableWithRepeatCommonChain(view, 0.05)
				.Subscribe(_ =>
				{
					if (info.OnClick != null) { info.OnClick(); }
				}).AddTo(view);
			return view;
		}
	}
}
