/*
 * Shows a farewell popup for a GoodbyeInfo. It instantiates the prefab and writes the nickname,
 * search number and charge stone into its labels, then chooses the popup form by whether a
 * nickname is present. With a nickname, the filled prefab is shown as the popup contents. Without
 * one, a plain popup with localized title and detail text is shown, and the filled instance is not
 * passed to it. Both forms have a single positive button that opens an external web page.
 */
using System;

using UnityEngine;

using App.Api.Client;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Window;
using Object = UnityEngine.Object;

namespace App.View.Common
{
	/// <summary>
	/// ありがとうございましたポップアップ.
	/// </summary>
	sealed class GoodbyePopupView : MonoBehaviour
	{
		/// <summary>
		/// Prefabへのリソースパス.
		/// </summary>
		static readonly string PrefabPath = PrefabDirectoryPath.ViewCommon.StringValue() + typeof(GoodbyePopupView).Name;

		/// <summary>
		/// ありがとうございましたポップアップを表示する.
		/// </summary>
		/// <param name="goodbyeInfo">The goodbye info.</param>
		public static void ShowPopup(GoodbyeInfo goodbyeInfo)
		{
			var go = Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
			go.name = typeof(GoodbyePopupView).Name;
			var comp = go.GetComponent<GoodbyePopupView>();

			// The labels are filled before the branch, including on the no-nickname path; numbers
			// get digit delimiters through ToStringWithDelimiter.
			comp.GetChildComponent<UILabel>(Controls.LabelUserName).text     = goodbyeInfo.nickname;
			comp.GetChildComponent<UILabel>(Controls.LabelSearchNumber).text = goodbyeInfo.search_number.ToStringWithDelimiter();
			comp.GetChildComponent<UILabel>(Controls.LabelChargeStone).text  = goodbyeInfo.charge_stone.ToStringWithDelimiter();

			// A null or empty nickname selects the text-only popup.
			if (string.IsNullOrEmpty(goodbyeInfo.nickname))
			{
				comp._ShowPopupWithoutDetail();
			}
			else
			{
				comp._ShowPopup();
			}
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		private void _ShowPopup()
		{
			// The single button's handler only opens the page in the platform browser and does not
			// call Close.
			PopupManager.Instance.ShowContents(LocalizationKey.goodbye_title, new []
            {
                new PopupButtonInfo
                {
                    ButtonBgType = PopupButtonBgType.BtnPositive,
                    TitleKey = LocalizationKey.popup_button_title_goodbye,
                    OnClick = () =>
                        {
                            Application.OpenURL("http://www.game.example/important/close.html");
                        },
                }
            }, null, false, true, gameObject);
		}

		/// <summary>
		/// ポップアップを表示する.
		/// </summary>
		private void _ShowPopupWithoutDetail()
		{
			// Passes localized title and detail keys instead of the prefab body, so the label
			// values set earlier are not displayed here.
			PopupManager.Instance.Show(LocalizationKey.goodbye_title, LocalizationKey.goodbye_detail,
				new PopupButtonInfo
				{
					ButtonBgType	= PopupButtonBgType.BtnPositive,
					TitleKey		= LocalizationKey.popup_button_title_goodbye,
					OnClick			= () =>
					{
						Application.OpenURL("http://www.game.example/important/close.html");
					},
				});
		}

		/// <summary>
		/// コントロール列挙体.
		/// </summary>
		private enum Controls
		{
			[StringValue("UserName/Label")]
			LabelUserName,

			[StringValue("SearchNumber/Label")]
			LabelSearchNumber,

			[StringValue("ChargeStone/Label")]
			LabelChargeStone,
		}
	}
}
