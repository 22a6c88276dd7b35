/*
 * Drives the screen where the player picks material characters to feed into a base character.
 * SetInitData stores the base character, the initial selection and the callbacks. After the
 * fade-in, InitScrollAsync waits for the shared cached scroll list, configures it for material
 * selection and fills the info panel. ToggleSelect and the clear button change the selection list,
 * and each change recalculates the projected level and whether the clear button is usable. The OK
 * button passes the current selection to the owner's callback, and fade-out and destroy hand the
 * shared scroll view back to the cache.
 */
using App.Manager;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using App.Api.DomainModel;
using App.Common;
using App.Data.Cache;
using App.Localize;
using App.Scene.Common;
using App.Define;
using App.View.Character.Common;
using App.View.Common;
using UniRx;

namespace App.View.Character.Synthesis
{
	internal sealed class SynthesisSelectSceneView : MonsumSceneViewBase
	{
		enum Controls
		{
			[StringValue("Container")]
			Container,
			[StringValue("Container/OperationPanel/ExpLeverageEventInfo")]
			ExpLeverageEventInfo,
			[StringValue("Container/OperationPanel/PlusLevel/ValueFrom")]
			PlusLevelValueFrom,
			[StringValue("Container/OperationPanel/PlusLevel/ValueTo")]
			PlusLevelValueTo,
			[StringValue("Container/OperationPanel/Possession/Value")]
			PossessionValue,
			[StringValue("Container/OperationPanel/BtnClear")]
			BtnClear,
			[StringValue("Container/OperationPanel/BtnOK")]
			BtnOK,
		}


		public override string HeaderTitle { get { return MonsumLocalization.Get(LocalizationKey.synthesis_title_material_select); } }

		CharacterSelectScrollView characterSelectScroll;
		UserCharacterInfo baseUserCharacterInfo;
		List<UserCharacterInfo> selectUserCharacterInfoList = new List<UserCharacterInfo>();
		Action<UserCharacterInfo> onClickCharacterIconAction;
		Action<UserCharacterInfo> onLongPressCharacterIconAction;
		IDisposable btnClearIDisposable;
		UILabel possessionLabel;

		// カウントダウンを一定時間後に開始する
		bool isStartCountdown;
		CountDownTimer countDownTimer;

		// 切り替えて表示するレバレッジイベント情報
		bool eventLabelShowFront;
		IDisposable eventLabelStream;

		/// <summary>
		/// Setting this always drops the previous clear subscription. When true, it listens for the
		/// first click only, and that click empties the selection and calls UpdateInfoPanel, which
		/// sets this back to false because the list is now empty.
		/// </summary>
		bool BtnInteractionEnabled
		{
			set {
				MonsumButton button = this.GetChildComponent<MonsumButton>(Controls.BtnClear);
				button.InteractionEnabled = value;
				button.SetGrayOut(!value);
				if( btnClearIDisposable != null ) {
					btnClearIDisposable.Dispose();
				}
				if( value ) {
					btnClearIDisposable = button.OnClickAsObservable().FirstOrDefault()
						.TakeUntilDisable(this)
						.Subscribe(_ => {
							selectUserCharacterInfoList.Clear();
							characterSelectScroll.ClearSelect();
							UpdateInfoPanel();
						})
						.AddTo(this);
				}
			}
		}

		public Action<UserCharacterInfo[]> OnClickBtnOkAction
		{
			get;
			set;
		}

		/// <summary>
		/// ToList copies the array, so later toggles leave the caller's array unchanged. The clear
		/// button is disabled here because characterSelectScroll does not exist until
		/// InitScrollAsync runs.
		/// </summary>
		internal void SetInitData(UserCharacterInfo baseUserCharacterInfo, UserCharacterInfo[] selectUserCharacterInfos, Action<UserCharacterInfo> onClickCharacterIconAction, Action<UserCharacterInfo> onLongPressCharacterIconAction, Action<UserCharacterInfo[]> onClickBtnOkAction)
		{
			BtnInteractionEnabled = false;
			this.onClickCharacterIconAction = onClickCharacterIconAction;
			this.onLongPressCharacterIconAction = onLongPressCharacterIconAction;
			OnClickBtnOkAction = onClickBtnOkAction;
			this.baseUserCharacterInfo = baseUserCharacterInfo;
			selectUserCharacterInfoList = selectUserCharacterInfos.ToList();
			possessionLabel = this.GetChildComponent<UILabel>(Controls.PossessionValue);
		}

		/// <summary>
		/// Entries match by id, not by reference. With ids [10, 12], toggling 12 removes index 1
		/// and toggling 15 appends it. This needs characterSelectScroll, so it works only after
		/// InitScrollAsync has run.
		/// </summary>
		internal void ToggleSelect(UserCharacterInfo userCharacterInfo)
		{
			TouchEnabled = false;
			var selected = selectUserCharacterInfoList.Select(x => x.id).ToList().IndexOf(userCharacterInfo.id);
			if (selected == -1) {
				selectUserCharacterInfoList.Add( userCharacterInfo );
			} else {
				selectUserCharacterInfoList.RemoveAt( selected );
			}
			characterSelectScroll.SelectedUserCharacterInfos = selectUserCharacterInfoList;
			characterSelectScroll.UpdateViews();
			UpdateInfoPanel();
			TouchEnabled = true;
		}

		/// <summary>
		/// Materials add their obtain_exp to the base exp, except at max level, where they add 0.
		/// For example, exp 100 with materials worth 30 and 20 shows ExpToLevel(150). A projected
		/// level at or above MaxLevel is shown as MAX in the smaller 18 font, and [00ff00]…[-] is
		/// NGUI colour markup.
		/// </summary>
		void UpdateInfoPanel()
		{
			UILabel labelFrom = this.GetChildComponent<UILabel>(Controls.PlusLevelValueFrom);
			labelFrom.fontSize = baseUserCharacterInfo.IsMaxLevel ? 18 : 24;
			labelFrom.text = string.Format("{0}", baseUserCharacterInfo.IsMaxLevel ? "MAX" : baseUserCharacterInfo.level.ToString());

			int totalExp = baseUserCharacterInfo.IsMaxLevel ? 0
						 : selectUserCharacterInfoList.Sum(x => x.obtain_exp);
			int afterLevel = CharacterLevelInfo.ExpToLevel(baseUserCharacterInfo.exp + totalExp);
			UILabel labelTo = this.GetChildComponent<UILabel>(Controls.PlusLevelValueTo);
			labelTo.fontSize = afterLevel < baseUserCharacterInfo.MaxLevel ? 24 : 18;
			labelTo.text = string.Format("→  [00ff00]{0}[-]", afterLevel < baseUserCharacterInfo.MaxLevel ? afterLevel.ToString() : "MAX");

			BtnInteractionEnabled = !selectUserCharacterInfoList.IsEmpty();
		}

		public override void BeforeDestroy()
		{
			ViewCacheController.Instance.Reset();
		}

		/// <summary>
		/// FirstOrDefault takes a single OK press per enable, and TakeUntilDisable ends the
		/// listener when the view is disabled.
		/// </summary>
		public override void OnEnableChanged(bool enable)
		{
			if (!enable)
			{
				return;
			}

			BtnInteractionEnabled = !selectUserCharacterInfoList.IsEmpty();

			var eventInfoView = this.FindChildGO(Controls.ExpLeverageEventInfo);
			ExpLeverageEventInfoView.Show(eventInfoView);

			this.GetChildComponent<MonsumButton>( Controls.BtnOK )
				.OnClickAsObservable()
				.FirstOrDefault()
				.TakeUntilDisable(this)
				.Subscribe( _ => {
					OnClickBtnOkAction( selectUserCharacterInfoList.ToArray() );
				} )
				.AddTo(this);
		}

		public override void BeforeFadeIn()
		{
			TouchEnabled = false;
		}

		public override void AfterFadeIn()
		{
			StartCoroutine(InitScrollAsync());
		}

		/// <summary>
		/// The loading indicator is shown only while the cache is still building, with a check once
		/// per frame. Touch stays off from BeforeFadeIn until the shared scroll view has been
		/// configured and reloaded here.
		/// </summary>
		private IEnumerator InitScrollAsync()
		{
			// ちょっと表示する
			if (ViewCacheController.Instance.IsCaching)
			{
				LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.Short;
			}

			// 表示が終わるまで待つ
			while (ViewCacheController.Instance.IsCaching)
			{
				yield return new WaitForEndOfFrame();
			}

			// ビューを取得
			characterSelectScroll = ViewCacheController.Instance.CharacterScrollView;

			characterSelectScroll.SetInit(this.FindChildGO(Controls.Container));

			characterSelectScroll.OnClickCharacterIconAction = onClickCharacterIconAction;
			characterSelectScroll.OnLongPressCharacterIconAction = onLongPressCharacterIconAction;

			characterSelectScroll.ViewType = CharacterListViewType.SynthesisMaterial;
			characterSelectScroll.BaseUserCharacterInfo = baseUserCharacterInfo;
			characterSelectScroll.SelectedUserCharacterInfos = selectUserCharacterInfoList;
			characterSelectScroll.Reload(false);

			UpdateInfoPanel();

			TouchEnabled = true;
			LoadingView.Instance.LoadingType = LoadingView.LoadingTypes.None;
		}

		/// <summary>
		/// The scroll view is shared through ViewCacheController, so it is hidden here rather than
		/// destroyed with this view.
		/// </summary>
		public override void BeforeFadeOut()
		{
			ViewCacheController.Instance.SetActiveCharacterScrollView(false);
		}

		/// <summary>
		/// Each number is right-aligned to width 4, so 37 of 300 shows as "  37/ 300".
		/// possessionLabel is assigned in SetInitData, so that must run first.
		/// </summary>
		public void UpdatePossessionLabel( int count )
		{
			possessionLabel.text = string.Format( "{0,4}/{1,4}", count, MonsumCache.DynamicData.max_character );
		}
	}
}
