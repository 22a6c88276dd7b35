/*
 * Runs a step-by-step tutorial overlay. Each public method sets up one step in one of two ways: it
 * shows a localized popup with an OK button through PopupManager, or it calls the base class's
 * SetUpHighlight to highlight the overlay's copy of a control over the real control passed in as
 * btnOrigin. Every step reports back by calling OnComplete with its TutorialSteps value, and the
 * mission reward step also passes a mission key. Some steps depend on earlier ones: iconView holds
 * the character icon copy that a later step destroys, and highlightMaterialindex walks through the
 * material icons one click at a time.
 */
using System.Linq;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Localize;
using App.Manager;
using App.View.Character.Common;
using App.View.Mission;
using App.View.Window;
using UniRx;
using UnityEngine;

namespace App.View.Tutorial
{
	public class UITutorialView : TutorialViewBase
	{
		/// <summary>
		/// Used by StartTapReceiveTutorialMissionReward to pick which of the user's missions is
		/// shown in the overlay's mission row.
		/// </summary>
		private const string TutorialCompleteMissionKey = "mi_tutorial_complete";

		/// <summary>
		/// Each value's StringValue is a child path inside this view's prefab. FindChild,
		/// FindChildGO and GetChildComponent use these paths to reach the overlay's copies of the
		/// real screen controls.
		/// </summary>
		private enum Controls
		{
			[StringValue("Panel/Container")] Container,
			[StringValue("Panel/Container/BtnHeaderNews")] BtnHeaderNews,
			[StringValue("Panel/Container/BtnMission")] BtnNewsMission,
			[StringValue("Panel/Container/BtnMission/_Badge/Label")] LabelNewsMissionNum,
			[StringValue("Panel/Container/MissionRowView")] MissionRowView,
			[StringValue("Panel/Container/MissionRowView/BtnRecieve")] BtnRecieveMissionReward,
			[StringValue("Panel/Container/BtnBack")] BtnBack,
			[StringValue("Panel/Container/BtnFooterGacha")] BtnFooterGacha,
			[StringValue("Panel/Container/BtnFriendGacha")] BtnFriendGacha,
			[StringValue("Panel/Container/BtnFriendGacha/_Badge")] BadgeFriendGacha,
			[StringValue("Panel/Container/BtnFriendGacha/_Badge/Label")] LabelFriendGachaBadge,
			[StringValue("Panel/Container/BtnFriendGacha/_BoostBadge")] BoostBadgeFriendGacha,
			[StringValue("Panel/Container/BtnFriendGacha/_BoostBadge/Label")] LabelFriendGachaBoostBadge,
			[StringValue("Panel/Container/BtnFriendGacha/_FriendPoint/Label")] LabelFriendPoint,
			[StringValue("Panel/Container/BtnExecuteFriendGachaOnce")] BtnExecuteFriendGachaOnce,
			[StringValue("Panel/Container/BtnFooterCharacter")] BtnFooterCharacter,
			[StringValue("Panel/Container/BtnHomeSynthesis")] BtnHomeSynthesis,
			[StringValue("Panel/Container/BtnAddSynthesisMaterial")] BtnAddSynthesisMaterial,
			[StringValue("Panel/Container/BtnSyntesisMaterialSelectOk")] BtnSyntesisMaterialSelectOk,
			[StringValue("Panel/Container/BtnStartSynthesis")] BtnStartSynthesis,
			[StringValue("Panel/Container/BtnSynthesisResultOk")] BtnSynthesisResultOk,
			[StringValue("Panel/Container/BtnHomeJobChange")] BtnHomeJobChange,
			[StringValue("Panel/Container/BtnJobSelect")] BtnJobSelect,
			[StringValue("Panel/Container/BtnJobChangeExecute")] BtnJobChangeExecute,
		}

		/// <summary>
		/// Resources path of the prefab: the tutorial view directory followed by this class's name.
		/// </summary>
		private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewTutorial.StringValue() +
		                                            typeof (UITutorialView).Name;

		/// <summary>
		/// Instantiates the prefab under parent and moves the whole hierarchy to the Window layer.
		/// The view starts with the touch blocker off and the finger set through
		/// SetFingerVisibiity(false, false, true), so nothing shows until a step sets up a
		/// highlight.
		/// </summary>
		public static UITutorialView CreateInstance(GameObject parent)
		{
			var goNewRoot = NGUITools.AddChild(parent, Resources.Load<GameObject>(PrefabPath));
			goNewRoot.name = typeof (UITutorialView).Name;
			goNewRoot.SetLayerRecursive(LayerMask.NameToLayer(Layers.Window.StringValue()));

			var instance = goNewRoot.GetComponent<UITutorialView>();
			instance.IsShowTouchBlocker = false;
			instance.SetFingerVisibiity(false, false, true);
			return instance;
		}

		/// <summary>
		/// Popup steps share one pattern: the OK button closes the popup and reports completion
		/// only from the close callback. The next step therefore starts after the popup is gone.
		/// </summary>
		public void StartShowMissionDescPopup()
		{
			var popupManager = PopupManager.Instance;
			var messageKey = LocalizationKey.msg_intro_04;
			var titleokKey = LocalizationKey.msg_intro_05;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() => { OnComplete(TutorialSteps.ShowMissionDescPopup, null); });
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		public void StartTapHeaderNews(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnHeaderNews);
			// The same transform serves as both the highlighted control and the finger target,
			// with the finger placed bottom-left.
			SetUpHighlight(TutorialSteps.TapHeaderNews, btn, btnOrigin, btn, FingerDimensions.BottomLeft);
		}

		public void StartTapNewsPopupMission(Transform btnOrigin, int missionNum)
		{
			// The overlay copy does not mirror the real badge, so the mission count from the
			// caller is written into it by hand.
			this.GetChildComponent<UILabel>(UITutorialView.Controls.LabelNewsMissionNum).text = missionNum.ToString();
			var btn = this.FindChild(UITutorialView.Controls.BtnNewsMission);
			SetUpHighlight(TutorialSteps.TapNewsPopupMission, btn, btnOrigin, btn, FingerDimensions.BottomLeft);
		}

		public void StartTapReceiveTutorialMissionReward(Transform btnOrigin, UserMissionInfo[] userMissionInfos)
		{
			// The whole mission row is highlighted, but the finger points at the row's receive
			// button inside it.
			SetUpHighlight(TutorialSteps.TapReceiveTutorialMissionReward, this.FindChild(UITutorialView.Controls.MissionRowView),
				btnOrigin, this.FindChild(UITutorialView.Controls.BtnRecieveMissionReward), FingerDimensions.Bottom, false);
			// First throws InvalidOperationException if no mission carries
			// TutorialCompleteMissionKey.
			var missionInfo = userMissionInfos.First(x => x.mission_key == TutorialCompleteMissionKey);
			var missionRowView = this.GetChildComponent<MissionRowView>(UITutorialView.Controls.MissionRowView);
			missionRowView.SetData(missionInfo, MonsumCache.DynamicData.LastCacheTime);
			// This step completes through the row's receive callback, not through a highlight
			// click. It clears the blocker, finger and highlight, then passes the mission key on
			// to the caller.
			missionRowView.OnClickRecieve = () =>
			{
				IsShowTouchBlocker = false;
				SetFingerVisibiity(false, false, true);
				HighlightControls = null;
				OnComplete(TutorialSteps.TapReceiveTutorialMissionReward, missionInfo.mission_key);
			};
		}

		public void StartBackFromMission(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnBack);
			// The finger aims at the back button's "Target" child rather than at the button
			// itself.
			SetUpHighlight(TutorialSteps.BackFromMission, btn, btnOrigin, btn.gameObject.FindChild("Target"),
				FingerDimensions.TopRight);
		}

		public void StartShowGachaDescPopup()
		{
			var popupManager = PopupManager.Instance;
			const LocalizationKey messageKey = LocalizationKey.msg_intro_06;
			const LocalizationKey titleokKey = LocalizationKey.msg_intro_07;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() => { OnComplete(TutorialSteps.ShowGachaDescPopup, null); });
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		public void StartTapFooterGacha(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnFooterGacha);
			SetUpHighlight(TutorialSteps.TapFooterGacha, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		public void StartTapFriendGacha(Transform btnOrigin, FriendGachaInfo friendGachaInfo)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnFriendGacha);
			SetUpHighlight(TutorialSteps.TapFriendGacha, btn, btnOrigin, btn, FingerDimensions.Top);

			// Mirrors the real friend gacha button. The count badge is shown only when
			// CanGachaCount > 0, and the boost badge only when boost_time_left is positive (0
			// leaves it hidden).
			this.FindChildGO(UITutorialView.Controls.BadgeFriendGacha).SetActive(friendGachaInfo.CanGachaCount > 0);
			this.GetChildComponent<UILabel>(UITutorialView.Controls.LabelFriendGachaBadge).text =
				friendGachaInfo.DisplayCanGachaCount;
			this.FindChildGO(UITutorialView.Controls.BoostBadgeFriendGacha).SetActive(0L < friendGachaInfo.boost_time_left);
			this.GetChildComponent<UILabel>(UITutorialView.Controls.LabelFriendGachaBoostBadge).text =
				friendGachaInfo.boost_message;
			this.GetChildComponent<UILabel>(UITutorialView.Controls.LabelFriendPoint).text =
				GameConfig.Cache.FriendPoint.Decorate().AmountWithUnit;
		}

		public void StartTapExecuteFriendGachaOnce(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnExecuteFriendGachaOnce);
			SetUpHighlight(TutorialSteps.TapExecuteFriendGachaOnce, btn, btnOrigin, btn, FingerDimensions.Bottom);
		}

		public void StartShowSynthesisDescPopup()
		{
			// Only this popup, ShowOpenSkillAfterPopup and ShowEndPopup set IsShowPanelBack. The
			// other popup steps leave it as it was.
			IsShowPanelBack = true;
			var popupManager = PopupManager.Instance;
			const LocalizationKey messageKey = LocalizationKey.msg_intro_08;
			const LocalizationKey titleokKey = LocalizationKey.msg_intro_09;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() => { OnComplete(TutorialSteps.ShowSynthesisDescPopup, null); });
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		public void StartTapFooterCharacter(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnFooterCharacter);
			SetUpHighlight(TutorialSteps.TapFooterCharacter, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		public void StartTapHomeSyntesis(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnHomeSynthesis);
			SetUpHighlight(TutorialSteps.TapHomeSynthesis, btn, btnOrigin, btn, FingerDimensions.Bottom);
		}

		/// <summary>
		/// The character icon copy currently shown in the overlay. Select steps create it, and the
		/// next step or the next material destroys it.
		/// </summary>
		private CharacterListIconView iconView;

		public void StartSelectSynthesisBaseCharacter(CharacterListIconView iconViewOrigin)
		{
			// Builds a clickable copy of the real icon from its UserCharacterInfo under Container
			// and copies its scale, so the highlight matches the list icon.
			iconView = CharacterListIconView.CreateInstance(this.FindChildGO(UITutorialView.Controls.Container),
				iconViewOrigin.UserCharacterInfo);
			var button = iconView.GetOrAddComponent<UIButton>();
			iconView.UpdateView();
			iconView.transform.localScale = iconViewOrigin.transform.localScale;

			SetUpHighlight(TutorialSteps.SelectSynthesisBaseCharacter, iconView.transform, iconViewOrigin.transform,
				iconView.transform, FingerDimensions.Top);
		}

		public void StartTapAddSynthesisMaterial(Transform btnOrigin)
		{
			// Removes the base character copy left by StartSelectSynthesisBaseCharacter.
			NGUITools.Destroy(iconView);
			var btn = this.FindChild(UITutorialView.Controls.BtnAddSynthesisMaterial);
			SetUpHighlight(TutorialSteps.TapAddSynthesisMaterial, btn, btnOrigin, btn, FingerDimensions.Bottom);
		}

		public void StartSelectSynthesisMaterialCharacter(CharacterListIconView[] iconViewOrigins)
		{
			// Restart at the first material icon. An empty array makes HighlightMaterial throw on
			// index 0.
			highlightMaterialindex = 0;
			HighlightMaterial(iconViewOrigins);
		}

		private int highlightMaterialindex;

		/// <summary>
		/// Highlights one material icon at a time. Each call builds a copy of
		/// iconViewOrigins[highlightMaterialindex], waits for its first click, and then either
		/// calls itself again for the next icon or completes. With 2 icons: the first call shows
		/// index 0 and sets the index to 1; a click finds 1 != 2 and shows index 1, setting the
		/// index to 2; the next click finds 2 == 2 and calls OnComplete.
		/// </summary>
		private void HighlightMaterial(CharacterListIconView[] iconViewOrigins)
		{
			if (iconView != null)
			{
				NGUITools.Destroy(iconView);
			}
			var iconViewOrigin = iconViewOrigins[highlightMaterialindex];
			iconView = CharacterListIconView.CreateInstance(this.FindChildGO(UITutorialView.Controls.Container),
				iconViewOrigin.UserCharacterInfo);
			var button = iconView.GetOrAddComponent<UIButton>();
			iconView.transform.localScale = iconViewOrigin.transform.localScale;
			iconView.UpdateView();

			SetUpHighlight(TutorialSteps.SelectSynthesisMaterialCharacter, iconView.transform, iconViewOrigin.transform,
				iconView.transform, FingerDimensions.Bottom, false);
			// First() makes each copy react to a single click. AddTo(this) ties the subscription
			// to this view's lifetime.
			button.OnClickAsObservable(0.05).First().Subscribe(_ =>
			{
				IsShowTouchBlocker = false;
				SetFingerVisibiity(false, false, true);
				HighlightControls = null;
				if (highlightMaterialindex == iconViewOrigins.Count())
				{
					OnComplete(TutorialSteps.SelectSynthesisMaterialCharacter, null);
				}
				else
				{
					HighlightMaterial(iconViewOrigins);
				}
			}).AddTo(this);

			// The increment runs right after the subscription is set up, so by the time the click
			// callback runs the index already points to the next icon, or equals the count after
			// the last one.
			highlightMaterialindex++;
		}

		public void StartTapBtnSyntesisMaterialSelectOk(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnSyntesisMaterialSelectOk);
			SetUpHighlight(TutorialSteps.TapBtnSyntesisMaterialSelectOk, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		public void StartShowOpenSkillBeforePopup()
		{
			var popupManager = PopupManager.Instance;
			const LocalizationKey messageKey = LocalizationKey.msg_intro_10;
			const LocalizationKey titleokKey = LocalizationKey.msg_intro_11;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() => { OnComplete(TutorialSteps.ShowOpenSkillBeforePopup, null); });
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		public void StartTapBtnStartSyntesis(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnStartSynthesis);
			SetUpHighlight(TutorialSteps.TapBtnStartSyntesis, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		public void ShowOpenSkillAfterPopup()
		{
			IsShowPanelBack = true;
			var popupManager = PopupManager.Instance;
			const LocalizationKey messageKey = LocalizationKey.msg_intro_12;
			const LocalizationKey titleokKey = LocalizationKey.msg_intro_13;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() => { OnComplete(TutorialSteps.ShowOpenSkillAfterPopup, null); });
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		public void StartTapBtnSynthesisResultOk(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnSynthesisResultOk);
			SetUpHighlight(TutorialSteps.TapBtnSynthesisResultOk, btn, btnOrigin, btn, FingerDimensions.TopRight);
		}

		public void StartShowJobChangeDescPopup()
		{
			var popupManager = PopupManager.Instance;
			const LocalizationKey messageKey = LocalizationKey.msg_intro_14;
			const LocalizationKey titleokKey = LocalizationKey.msg_intro_15;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() => { OnComplete(TutorialSteps.ShowJobChangeDescPopup, null); });
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		public void StartTapFooterCharacterFprJobChange(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnFooterCharacter);
			SetUpHighlight(TutorialSteps.TapFooterCharacterForJobChange, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		public void StartTapHomeJobChange(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnHomeJobChange);
			SetUpHighlight(TutorialSteps.TapHomeJobChange, btn, btnOrigin, btn, FingerDimensions.Bottom);
		}

		public void StartSelectJobChangeBaseCharacter(CharacterListIconView iconViewOrigin)
		{
			// Clears any icon copy left over from earlier steps before the job-change base
			// character is highlighted.
			if (iconView != null)
			{
				NGUITools.Destroy(iconView);
			}
			iconView = CharacterListIconView.CreateInstance(this.FindChildGO(UITutorialView.Controls.Container),
				iconViewOrigin.UserCharacterInfo);
			var button = iconView.GetOrAddComponent<UIButton>();
			iconView.UpdateView();
			iconView.transform.localScale = iconViewOrigin.transform.localScale;

			SetUpHighlight(TutorialSteps.SelectJobChangeBaseCharacter, iconView.transform, iconViewOrigin.transform,
				iconView.transform, FingerDimensions.Top);
		}

		public void StartTapJobSelect(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnJobSelect);
			SetUpHighlight(TutorialSteps.TapJobSelect, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		public void StartTapJobChangeExecute(Transform btnOrigin)
		{
			var btn = this.FindChild(UITutorialView.Controls.BtnJobChangeExecute);
			SetUpHighlight(TutorialSteps.TapJobChangeExecute, btn, btnOrigin, btn, FingerDimensions.Top);
		}

		/// <summary>
		/// The final step chains three popups. The OK button closes this one, ShowGemGetPopup then
		/// shows GemGet, and GachaPlay follows after it. OnComplete(ShowEndPopup) fires only when
		/// the last popup finishes.
		/// </summary>
		public void ShowEndPopup()
		{
			IsShowPanelBack = true;
			var popupManager = PopupManager.Instance;
			const LocalizationKey messageKey = LocalizationKey.msg_intro_16;
			const LocalizationKey titleokKey = LocalizationKey.msg_intro_17;
			var yesBtnInfo = new PopupButtonInfo();
			yesBtnInfo.TitleKey = LocalizationKey.btn_ok;
			yesBtnInfo.OnClick = () =>
			{
				PopupManager.Instance.Close(() =>
				{
					ShowGemGetPopup();
				});
			};
			popupManager.Show(messageKey, titleokKey, yesBtnInfo);
		}

		private void ShowGemGetPopup()
		{
			TutorialSpritePopupView.ShowPopup(TutorialPopupType.GemGet, () =>
			{
				TutorialSpritePopupView.ShowPopup(TutorialPopupType.GachaPlay, () =>
				{
					OnComplete(TutorialSteps.ShowEndPopup, null);
				});
			});
		}
	}
}
