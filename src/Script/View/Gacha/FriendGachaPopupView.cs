/*
 * Builds the friend-point gacha popup. ShowPopup instantiates the prefab, fills it through SetData
 * and hands it to the popup manager as contents, with a close button and an optional callback for
 * when the popup has opened. SetData stores the play callback and chooses which labels and buttons
 * appear from how many plays the friend points allow. While the view is enabled, each play button
 * closes the popup and then calls the stored callback: true for a single play, false for the
 * continuous play.
 */
namespace App.View.Gacha
{
	#region Unity Component

	using UniRx;
	using UnityEngine;

	internal sealed class FriendGachaPopupView : MonoBehaviour
	{
		private static readonly string PrefabPath
			= Define.Resource.PrefabDirectoryPath.ViewGacha.StringValue()
				+ typeof(FriendGachaPopupView).Name;

		/// <summary>
		/// Assigned only in SetData. Receives true for one play and false for the continuous play
		/// count.
		/// </summary>
		private System.Action<bool> onClickPlay;

		internal static void ShowPopup(
			Api.DomainModel.GachaBaseInfo gachaBaseInfo,
			int friendPoint,
			System.Action<bool> onClickPlay,
			System.Action<FriendGachaPopupView> onOpenComplete = null)
		{
			// A new instance is loaded from Resources and created on every call, with no parent.
			var viewGO = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
			viewGO.name = typeof(FriendGachaPopupView).Name;

			var view = viewGO.GetComponent<FriendGachaPopupView>();
			view.SetData(gachaBaseInfo.friend_gacha_info, friendPoint, onClickPlay);

			Manager.PopupManager.Instance.ShowContents(
				gachaBaseInfo.name,
				new Window.PopupButtonInfo { ButtonBgType = Window.PopupButtonBgType.BtnClose, TitleKey = Localize.LocalizationKey.btn_close, OnClick = () => Manager.PopupManager.Instance.Close() },
				contents: viewGO,
				onOpenComplete: () =>
				{
					// The caller's callback is optional. When present, it receives the component,
					// which is looked up again on the same object once the popup has opened.
					if (onOpenComplete != null)
					{
						onOpenComplete(viewGO.GetComponent<FriendGachaPopupView>());
					}
				});
		}

		private void SetData(
			Api.DomainModel.FriendGachaInfo friendGachaInfo,
			int friendPoint,
			System.Action<bool> onClickPlay)
		{
			this.onClickPlay = onClickPlay;

			this.GetChildComponent<UILabel>(Controls.LabelDescription).text
				= friendGachaInfo.description;
			// The once label pairs a count of 1 with the cost of a single play.
			this.GetChildComponent<UILabel>(Controls.LabelOnceNum).text
				= Localize.MonsumLocalization.GetWithFormat(
					Localize.LocalizationKey.friend_gacha_can_play,
					1,
					friendGachaInfo.need_friend_point);
			// The continuous cost grows linearly: 10 points per play with a CanGachaMaxCount of 5
			// gives 50.
			this.GetChildComponent<UILabel>(Controls.LabelContinousNum).text
				= Localize.MonsumLocalization.GetWithFormat(
					Localize.LocalizationKey.friend_gacha_can_play,
					friendGachaInfo.CanGachaMaxCount,
					friendGachaInfo.need_friend_point * friendGachaInfo.CanGachaMaxCount);

			// Formatted as the possession text, a colon, the point amount and then its unit, with
			// no space between the amount and the unit.
			this.GetChildComponent<UILabel>(Controls.LabelFriendPoint).text
				= string.Format(
					"{0} : {1}{2}",
					Localize.MonsumLocalization.Get(Localize.LocalizationKey.possession),
					friendPoint,
					Localize.MonsumLocalization.Get(Localize.LocalizationKey.friend_point_unit));
			this.GetChildComponent<UILabel>(Controls.LabelBoostMessage).text
				= friendGachaInfo.boost_message;
			this.GetChildComponent<UILabel>(Controls.LabelBtnOnce).text
				= Localize.MonsumLocalization.GetWithFormat(Localize.LocalizationKey.friend_gacha_play_btn, 1);
			this.GetChildComponent<UILabel>(Controls.LabelBtnContinuous).text
				= Localize.MonsumLocalization.GetWithFormat(Localize.LocalizationKey.friend_gacha_play_btn, friendGachaInfo.CanGachaMaxCount);

			var labelContinousNum = this.FindChildGO(Controls.LabelContinousNum);
			var labelBoostMessage = this.FindChildGO(Controls.LabelBoostMessage);
			var btnOnce = this.FindChildGO(Controls.BtnOnce);
			var onceWidget = this.GetChildComponent<UIWidget>(Controls.BtnOnce);
			var btnContinuous = this.FindChildGO(Controls.BtnContinuous);
			var notEnough = this.FindChildGO(Controls.LabelNotEnough);
			// CanGachaCount chooses the layout. At 0, the buttons, the continuous label and the
			// boost message are hidden and the not-enough label is shown. At 1, only the once
			// button appears. Above 1, both buttons appear.
			if (friendGachaInfo.CanGachaCount == 0)
			{
				labelContinousNum.SetActive(false);
				labelBoostMessage.SetActive(false);
				btnOnce.SetActive(false);
				btnContinuous.SetActive(false);
				notEnough.SetActive(true);
			}
			else if (friendGachaInfo.CanGachaCount == 1)
			{
				labelContinousNum.SetActive(false);
				labelBoostMessage.SetActive(true);
				btnOnce.SetActive(true);
				btnContinuous.SetActive(false);
				notEnough.SetActive(false);
				// With only one button, the once button gets symmetric offsets around its anchors.
				// ResetAndUpdateAnchors applies the new values.
				onceWidget.leftAnchor.absolute = -132;
				onceWidget.rightAnchor.absolute = 132;
				onceWidget.ResetAndUpdateAnchors();
			}
			else
			{
				labelContinousNum.SetActive(true);
				labelBoostMessage.SetActive(true);
				btnOnce.SetActive(true);
				btnContinuous.SetActive(true);
				notEnough.SetActive(false);
				// Both offsets are negative here, which moves the once button to the left of the
				// position it has in the single-button case.
				onceWidget.leftAnchor.absolute = -275;
				onceWidget.rightAnchor.absolute = -10;
				onceWidget.ResetAndUpdateAnchors();
			}
		}

		/// <summary>
		/// Handlers are subscribed on each enable and end on disable through TakeUntilDisable, so
		/// they do not accumulate across enable cycles.
		/// </summary>
		private void OnEnable()
		{
			this.GetChildComponent<UIButton>(Controls.BtnOnce)
				.OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					// The popup is closed first, and the play callback runs from Close's
					// completion callback.
					Manager.PopupManager.Instance.Close(() =>
						{
							this.onClickPlay(true);
						});
				})
				.AddTo(this);

			this.GetChildComponent<UIButton>(Controls.BtnContinuous)
				.OnClickAsObservable()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					// Same flow as the once button, except that false selects the continuous play.
					Manager.PopupManager.Instance.Close(() =>
						{
							this.onClickPlay(false);
						});
				})
				.AddTo(this);
		}

		#region Controls

		private enum Controls
		{
			// ReSharper disable InconsistentNaming
			[StringValue("LabelDescription")]
			LabelDescription,

			[StringValue("LabelOnceNum")]
			LabelOnceNum,

			[StringValue("LabelContinousNum")]
			LabelContinousNum,

			[StringValue("FriendPoint/Label")]
			LabelFriendPoint,

			[StringValue("LabelBoostMessage")]
			LabelBoostMessage,

			[StringValue("BtnOnce")]
			BtnOnce,

			[StringValue("BtnOnce/Label")]
			LabelBtnOnce,

			[StringValue("BtnContinuous")]
			BtnContinuous,

			[StringValue("BtnContinuous/Label")]
			LabelBtnContinuous,

			[StringValue("LabelNotEnough")]
			LabelNotEnough,
		}

		#endregion
	}

	#endregion
}
