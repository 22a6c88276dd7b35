/*
 * Shows the confirmation screen for changing a character to a chosen target job. It compares the
 * base character with the target and lists the materials the change uses. SetData sets the base
 * first, then the target. Both setters can disable the submit button with a shortage message, and
 * only Reset turns it back on. On enable, the compare button opens a read-only comparison popup.
 * The submit button opens the same comparison with yes and no buttons. Yes opens a final popup
 * that lists the materials, and its own yes hands OnClickBtnSubmit to PopupManager.Close.
 */
using UnityEngine;
using App.Api.DomainModelDecorator;
using System.Linq;
using UniRx;

// ReSharper disable once CheckNamespace
namespace App.View.Character.JobChange
{
	internal sealed class JobChangeConfirmSceneView : App.View.Common.MonsumSceneViewBase
	{
		/// <summary>
		/// Start point of the arrow's bob. Init puts the arrow back here before tweening, so every
		/// Init starts the motion from the same spot.
		/// </summary>
		private static readonly Vector3 ArrowBasePosition = new Vector3(0f, 0f, 0f);

		/// <summary>
		/// Added to the start point to get the far end of the tween, so the arrow moves 5 units up
		/// on Y and then back down.
		/// </summary>
		private static readonly Vector3 ArrowMoveDiff = new Vector3(0f, 5f);
		
		/// <summary>
		/// Each member's StringValue is a child path under this view, which GetChildComponent and
		/// FindChildGO use to find the control.
		/// </summary>
		private enum Controls
		{
			[StringValue("Container/HeaderPanel/BtnCompare")]
			BtnCompare,

			[StringValue("Container/BaseCharacterStatus")]
			BaseCharacterStatus,

			[StringValue("Container/TargetCharacterStatus")]
			TargetCharacterStatus,

			[StringValue("Container/TargetCharacterStatus/Background")]
			TargetCharacterBackground,

			[StringValue("Container/MaterialInfo")]
			MaterialInfo,

			[StringValue("Container/MaterialInfo/Grid")]
			MaterialGrid,

			[StringValue("Container/BtnSubmit")]
			BtnSubmit,

			[StringValue("Container/BtnSubmit/Label")]
			BtnSubmitLabel,

			[StringValue("Container/Arrow/Sprite")]
			Arrow,
		}

		private const float ItemIconScale = 0.6F;
		/// <summary>
		/// Seconds for each leg of the ping-pong: 0.5s up and 0.5s down, so one full bob takes 1s.
		/// </summary>
		private const float ArrowMoveTime = 0.5f;

		private App.Api.DomainModel.UserCharacterInfo _baseUserCharacterInfo;
		/// <summary>
		/// Copied from the base character by the BaseUserCharacterInfo setter, then passed to the
		/// target status view by the TargetCharacterInfo setter, so the base must be set first.
		/// </summary>
		public int PotentialLevel;
		private App.Api.DomainModel.CharacterInfo _targetCharacterInfo;
		
		public override string HeaderTitle
		{
			get
			{
				return Localize.MonsumLocalization.Get(Localize.LocalizationKey.job_change_title_confirm);
			}
		}

		private Api.DomainModel.UserCharacterInfo BaseUserCharacterInfo
		{
			get
			{
				return _baseUserCharacterInfo;
			}
			// Passes the character to the base status view. If the character is not at max level,
			// it disables the submit button with the level-shortage text. It never re-enables the
			// button; Reset does that.
			set
			{
				_baseUserCharacterInfo = value;
				this.GetChildComponent<JobChangeConfirmCharacterStatusView>(Controls.BaseCharacterStatus).UserCharacterInfo = value;
                if (value.IsMaxLevel == false)
					ResetBtnSubmit(Localize.LocalizationKey.job_change_level_shortage, true);
                PotentialLevel = value.potential_level ;
			}
		}

		private App.Api.DomainModel.CharacterInfo TargetCharacterInfo
		{
			get
			{
				return _targetCharacterInfo;
			}
			set
			{
				_targetCharacterInfo = value;

				// If the target's descendant_index is higher than the base job's, the background
				// uses the first sprite; if it is equal or lower, it uses the second. For example,
				// base 1 and target 2 take the first.
				if (BaseUserCharacterInfo.JobInfo.descendant_index < value.JobInfo.descendant_index)
					this.GetChildComponent<UISprite>(Controls.TargetCharacterBackground).spriteName = "evo_after_jou_win2";
				else
					this.GetChildComponent<UISprite>(Controls.TargetCharacterBackground).spriteName = "evo_after_dou_win2";
				this.GetChildComponent<JobChangeConfirmCharacterStatusView>(Controls.TargetCharacterStatus).PotentialLevel = this.PotentialLevel;
				// The flag passed here is true when the target's job key matches the key of any of
				// the base job's Siblings.
				this.GetChildComponent<JobChangeConfirmCharacterStatusView>(Controls.TargetCharacterStatus).SetCharacterInfo(value, BaseUserCharacterInfo.JobInfo.Siblings.Any(x => x.key == value.JobInfo.key));
				
				var grid = this.GetChildComponent<UIGrid>(Controls.MaterialGrid);
				// Removes the icons left by an earlier target, so calling SetData again does not
				// stack them.
				NGUITools.DestroyChildren(grid.transform);

				var materialInfo = value.JobChangeMaterialInfo;
                // Runs after the level check in the base setter, so when both fall short, the
                // material-shortage text is the one left on the button.
                if (materialInfo.IsEnoughMaterials == false)
					ResetBtnSubmit(Localize.LocalizationKey.job_change_material_shortage, true);
				// Each of the four material kinds adds an icon only when its item info is
				// non-null, in the fixed order proof, crystal, jewel, book. MaterialAmount takes
				// the raw amount field, and AmountLabel takes the decorated use amount.
				if (materialInfo.ProofItemInfo != null)
				{
					var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.ProofItemInfo, ItemIconScale);
					icon.MaterialAmount = materialInfo.proof_item_amount;
					icon.AmountLabel = materialInfo.Decorate().ProofUseAmount;
				}
				if (materialInfo.CrystalItemInfo != null)
				{
					var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.CrystalItemInfo, ItemIconScale);
					icon.MaterialAmount = materialInfo.crystal_item_amount;
					icon.AmountLabel = materialInfo.Decorate().CrystalUseAmount;
				}
				if (materialInfo.JewelItemInfo != null)
				{
					var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.JewelItemInfo, ItemIconScale);
					icon.MaterialAmount = materialInfo.jewel_item_amount;
					icon.AmountLabel = materialInfo.Decorate().JewelUseAmount;
				}
				if (materialInfo.BookItemInfo != null)
				{
					var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.BookItemInfo, ItemIconScale);
					icon.MaterialAmount = materialInfo.book_item_amount;
					icon.AmountLabel = materialInfo.Decorate().BookUseAmount;
				}
				
				grid.Reposition();
			}
		}

		public System.Action OnClickBaseUserCharacterIcon { get; set; }

		public System.Action OnClickTargetCharacterIcon { get; set; }

		public System.Action OnClickBtnSubmit { get; set; }
		
		public override void Init()
		{
			this.GetChildComponent<UILabel>(Controls.BtnSubmitLabel).text = Localize.MonsumLocalization.Get(Localize.LocalizationKey.job_change_btn_submit);
			
			// アローのアニメーション
			var arrowGO = this.FindChildGO(Controls.Arrow);
			arrowGO.transform.localPosition = ArrowBasePosition;
			// Tweens the arrow from the base position to the base plus ArrowMoveDiff and back,
			// looping forever in linear pingPong. The callback writes each value to localPosition.
			App.Common.iTweenWrapper.iTweenValueTo(
				arrowGO,
				arrowGO.transform.localPosition,
				arrowGO.transform.localPosition + ArrowMoveDiff,
				ArrowMoveTime,
				(v) => {
					arrowGO.transform.localPosition = (Vector3)v;
				},
				null,
				null,
				iTween.LoopType.pingPong,
				iTween.EaseType.linear,
				string.Empty);
		}
		
		// ReSharper disable once UnusedMember.Local
		public override void OnEnableChanged(bool enable)
		{
			// Subscribes only when the view is enabled. TakeUntilDisable ends each stream on
			// disable, so the next enable starts new streams instead of adding to live ones.
			if (!enable)
				return;
			
			// FirstOrDefault followed by Repeat takes one click, completes, and subscribes again,
			// so each click runs the handler once.
			this.GetChildComponent<UIButton>(Controls.BtnCompare)
				.OnClickAsObservable()
				.FirstOrDefault()
				.Repeat()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					ShowCompareConfirmWindows();
				})
				.AddTo(this);

			this.GetChildComponent<UIButton>(Controls.BtnSubmit)
				.OnClickAsObservable()
				.FirstOrDefault()
				.Repeat()
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					ShowCompareAnserWindows();
				})
				.AddTo(this);
		}

		/// <summary>
		/// Clears the callbacks and puts the submit button back to enabled with its normal text.
		/// Because the setters only ever disable the button, this is what undoes an earlier
		/// shortage.
		/// </summary>
		internal void Reset()
		{
			OnClickBaseUserCharacterIcon = null;
			OnClickTargetCharacterIcon = null;
			OnClickBtnSubmit = null;
			ResetBtnSubmit(Localize.LocalizationKey.job_change_btn_submit);
		}

		/// <summary>
		/// With disable true, the button both stops taking input and is grayed out. The label
		/// always gets the text for the given key.
		/// </summary>
		private void ResetBtnSubmit(Localize.LocalizationKey localizationKey, bool disable = false)
		{
			var button = this.GetChildComponent<App.View.Common.MonsumButton>(Controls.BtnSubmit);
			button.InteractionEnabled = !disable;
			button.SetGrayOut(disable);
			this.GetChildComponent<UILabel>(Controls.BtnSubmitLabel).text = Localize.MonsumLocalization.Get(localizationKey);
		}

		/// <summary>
		/// Second step of submit: shows the target's material list with the two buttons from
		/// GetConfirmWindowButtonInfos.
		/// </summary>
		private void ShowFinalAnswerWindow()
		{
			var confirmView = JobChangeConfirmView.CreateInstance(TargetCharacterInfo);

			Manager.PopupManager.Instance.ShowContents(Localize.LocalizationKey.job_change_popup_title_final_answer, GetConfirmWindowButtonInfos(), null, false, true, confirmView.gameObject);
		}
		
		/// <summary>
		/// The negative entry closes the popup with nothing. The positive entry passes
		/// OnClickBtnSubmit to PopupManager.Close, which is where the job change callback is handed
		/// off.
		/// </summary>
		private Window.PopupButtonInfo[] GetConfirmWindowButtonInfos()
		{
			// いいえ
			var okButton = new Window.PopupButtonInfo()
			{
				ButtonBgType = Window.PopupButtonBgType.BtnNegative,
				TitleKey = Localize.LocalizationKey.btn_no,
				OnClick = () => { Manager.PopupManager.Instance.Close(null); },
			};

			// はい
			var cancelButton = new Window.PopupButtonInfo()
			{
				ButtonBgType = Window.PopupButtonBgType.BtnPositive,
				TitleKey = Localize.LocalizationKey.btn_yes,
				OnClick = () =>
				{
					Manager.PopupManager.Instance.Close(OnClickBtnSubmit);
				},
			};

			// ボタンを返す
			return new[] { okButton, cancelButton };
		}
		
		/// <summary>
		/// First step of submit: shows the comparison with the flag set to true. Yes closes it and
		/// then opens ShowFinalAnswerWindow; no only closes it.
		/// </summary>
		private void ShowCompareAnserWindows()
		{
			var confirmView = JobChangeCompareConfirmView.CreateInstance(BaseUserCharacterInfo, TargetCharacterInfo, true);

			Manager.PopupManager.Instance.ShowContents(
				Localize.LocalizationKey.general_app_service_notice_title,
				new Window.PopupButtonInfo()
				{
					ButtonBgType = Window.PopupButtonBgType.BtnClose,
					TitleKey = Localize.LocalizationKey.btn_yes,
					OnClick = () =>
					{
						Manager.PopupManager.Instance.Close(null);
						ShowFinalAnswerWindow();
					}
				}, new Window.PopupButtonInfo()
				{
					ButtonBgType = Window.PopupButtonBgType.BtnClose,
					TitleKey = Localize.LocalizationKey.btn_no,
					OnClick = () =>
					{
						Manager.PopupManager.Instance.Close(null);
					}
				}, false, false, confirmView.gameObject, null);
		}

		/// <summary>
		/// Popup for the compare button: the same comparison view with the flag set to false and a
		/// single close button.
		/// </summary>
		private void ShowCompareConfirmWindows()
		{
			var confirmView = JobChangeCompareConfirmView.CreateInstance(BaseUserCharacterInfo, TargetCharacterInfo, false);
			Manager.PopupManager.Instance.ShowContents(
				Localize.LocalizationKey.general_app_service_notice_title,
				new Window.PopupButtonInfo()
				{
					ButtonBgType = Window.PopupButtonBgType.BtnClose,
					TitleKey = Localize.LocalizationKey.btn_close,
					OnClick = () =>
					{
						Manager.PopupManager.Instance.Close(null);
					}
				}, true, confirmView.gameObject, 0, null, null);
		}
		
		/// <summary>
		/// Order matters here, because the TargetCharacterInfo setter reads BaseUserCharacterInfo
		/// and PotentialLevel, which the base setter fills in.
		/// </summary>
		public void SetData(App.Api.DomainModel.UserCharacterInfo baseUserCharacterInfo, App.Api.DomainModel.CharacterInfo targetCharacterInfo)
		{
			BaseUserCharacterInfo = baseUserCharacterInfo;
			TargetCharacterInfo = targetCharacterInfo;
		}
	}
}
