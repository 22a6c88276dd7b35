/*
 * Builds one row of the job-selection list for a single candidate job. The row shows whether the
 * candidate is an upper or same-line job, its name, role frame, card image, and required material
 * icons. Icons for materials the player has enough of are raised to a higher depth. A disable mask
 * is shown when the base character is not at max level or materials are short. The select and icon
 * buttons pass the target CharacterInfo to callbacks that the owner sets after CreateInstance
 * returns.
 */
using UnityEngine;
using System;
using System.Linq;
using App.Api.DomainModel;
using UniRx;

// ReSharper disable once CheckNamespace
namespace App.View.Character.JobChange
{
	/// <summary>
	/// 進化させるキャラの情報
	/// </summary>
	internal sealed class JobSelectionView : MonoBehaviour
	{
		/// <summary>
		/// Background sprite names, chosen by CreateInstance together with the matching
		/// JobChangeType member.
		/// </summary>
		private enum BgType
		{
			// 上位キャラの場合
			[StringValue("evo_jou_win01")]
			Upper,
			
			// 同系統キャラの場合
			[StringValue("evo_dou_win01")]
			Same,
		}

		private enum JobChangeType
		{
			// 上位キャラの場合
			[StringValue("evo_jou_txt")]
			Upper,
			
			// 同系統キャラの場合
			[StringValue("evo_dou_txt")]
			Same,
		}
		
		private enum Controls
		{
			[StringValue("Background")]
			Background,

			[StringValue("DisableMask")]
			DisableMask,

			// 上位/同系統キャラのSprite
			[StringValue("JobChangeType")]
			JobChangeType,

			[StringValue("JobName")]
			JobNameLabel,

			[StringValue("CharacterIcon")]
			CharacterIcon,

			[StringValue("CharacterIcon/RoleFrame")]
			RoleFrame,
			
			[StringValue("CharacterIcon/Icon")]
			CharacterIconTexture,
			
			[StringValue("Grid")]
			Grid,
			
			[StringValue("BtnSelect")]
			BtnSelect,
		}
		
		private static readonly string PrefabPath = Define.Resource.PrefabDirectoryPath.ViewCharacterJobChange.StringValue() + typeof(JobSelectionView).Name;
		
		private const float MaterialIconScale = 0.5F;
		private const int MaterialIconEnableDepth = 15;

		public Action<App.Api.DomainModel.CharacterInfo> OnClickBtnSelectAction { get; set; }
		
		public Action<App.Api.DomainModel.CharacterInfo> OnClickCharacterIconAction { get; set; }

		public Api.DomainModel.UserCharacterInfo TargetUserCharacterInfo { get; private set; }
		
		public App.Api.DomainModel.CharacterInfo TargetCharacterInfo { get; private set; }

		/// <summary>
		/// Adds the prefab under the parent, stores the base and target info, and subscribes the
		/// buttons. It then fills the row's visuals from the target.
		/// </summary>
		public static JobSelectionView CreateInstance(GameObject parent, UserCharacterInfo baseUserCharacterInfo, App.Api.DomainModel.CharacterInfo targetCharacterInfo)
		{
			var refGO = Resources.Load<GameObject>(PrefabPath);
			var viewGO = NGUITools.AddChild(parent, refGO);
			viewGO.name = typeof(JobSelectionView).Name;

			var view = viewGO.GetComponent<JobSelectionView>();
			// The base character is what is stored in TargetUserCharacterInfo.
			view.TargetUserCharacterInfo = baseUserCharacterInfo;;
			view.TargetCharacterInfo = targetCharacterInfo;

			view.InitButton();

			var jobChangeTypeSprite = view.GetChildComponent<UISprite>(Controls.JobChangeType);
			var backgroundSprite = view.GetChildComponent<UISprite>(Controls.Background);
			// Upper when the target's JobInfo equals any of the base job's ChildrenSiblings;
			// otherwise Same.
			if (baseUserCharacterInfo.JobInfo.ChildrenSiblings.Any(x => x == targetCharacterInfo.JobInfo))
			{
				jobChangeTypeSprite.spriteName = JobChangeType.Upper.StringValue();
				backgroundSprite.spriteName = BgType.Upper.StringValue();
			}
			else
			{
				jobChangeTypeSprite.spriteName = JobChangeType.Same.StringValue();
				backgroundSprite.spriteName = BgType.Same.StringValue();
			}
			view.GetChildComponent<UILabel>(Controls.JobNameLabel).text = targetCharacterInfo.JobInfo.name;
			viewGO.GetChildComponent<UISprite>(Controls.RoleFrame).spriteName = targetCharacterInfo.RoleFrameSpriteName;
			
			// The texture arrives asynchronously, so the icon stays empty until the callback
			// assigns it.
			targetCharacterInfo.LoadCardTextureAsync(texture =>
			{
				viewGO.GetChildComponent<UITexture>(Controls.CharacterIconTexture).mainTexture = texture;
			});
			
			var materialInfo = targetCharacterInfo.JobChangeMaterialInfo;
			var grid = viewGO.GetChildComponent<UIGrid>(Controls.Grid);
			NGUITools.DestroyChildren(grid.transform);
			// Each present material gets an icon at scale 0.5 showing its amount. Only materials
			// whose matching IsEnough flag is true are raised to depth 15; the rest keep the
			// prefab's depths.
			if (materialInfo.ProofItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.ProofItemInfo, MaterialIconScale);
				icon.MaterialAmount = materialInfo.proof_item_amount;
				if (materialInfo.IsEnoughProofs)
				{
					icon.SetDepthRecursively(MaterialIconEnableDepth);
				}
			}
			if (materialInfo.CrystalItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.CrystalItemInfo, MaterialIconScale);
				icon.MaterialAmount = materialInfo.crystal_item_amount;
				if (materialInfo.IsEnoughCrystals)
				{
					icon.SetDepthRecursively(MaterialIconEnableDepth);
				}
			}
			if (materialInfo.JewelItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.JewelItemInfo, MaterialIconScale);
				icon.MaterialAmount = materialInfo.jewel_item_amount;
				if (materialInfo.IsEnoughJewels)
				{
					icon.SetDepthRecursively(MaterialIconEnableDepth);
				}
			}
			if (materialInfo.BookItemInfo != null)
			{
				var icon = Item.ItemIconView.CreateInstance(grid.gameObject, materialInfo.BookItemInfo, MaterialIconScale);
				icon.MaterialAmount = materialInfo.book_item_amount;
				if (materialInfo.IsEnoughBooks)
				{
					icon.SetDepthRecursively(MaterialIconEnableDepth);
				}
			}

			// The mask is only ever turned on here, so a row stays masked for its whole life once
			// either check fails.
			if(!baseUserCharacterInfo.IsMaxLevel || !materialInfo.IsEnoughMaterials)
			{
				viewGO.FindChildGO(Controls.DisableMask).SetActive(true);
			}
			
			return view;
		}

		// ReSharper disable once UnusedMember.Local
		// アプリに戻ってきた際のため
		private void OnEnable()
		{
			// The null check skips any OnEnable that runs during instantiation, before
			// CreateInstance has set the data; CreateInstance calls InitButton itself afterwards.
			// Later re-enables subscribe again, because TakeUntilDisable ended the old streams.
			if (TargetCharacterInfo != null)
				InitButton();
		}
		
		/// <summary>
		/// Each stream takes one click, repeats while the view stays enabled, and ends on disable.
		/// AddTo ties the subscription to this object's lifetime.
		/// </summary>
		private void InitButton()
		{
			// 選択ボタンを押した時の処理
			this.GetChildComponent<UIButton>(Controls.BtnSelect)
				.OnClickAsObservable()
				.FirstOrDefault()
				.RepeatUntilDisable(this)
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					// Invoke throws if the callback is null, so the owner must assign it before
					// the row can be clicked.
					OnClickBtnSelectAction.Invoke(TargetCharacterInfo);
				})
				.AddTo(this);

			// キャラアイコンボタンを押した時の処理
			this.GetChildComponent<UIButton>(Controls.CharacterIcon)
				.OnClickAsObservable()
				.FirstOrDefault()
				.RepeatUntilDisable(this)
				.TakeUntilDisable(this)
				.Subscribe(_ =>
				{
					App.Common.Singleton<Manager.SoundManager>.Instance.PlaySe(global::App.Define.SEType.S0002Button, 0);
					OnClickCharacterIconAction.Invoke(TargetCharacterInfo);
				})
				.AddTo(this);
		}
	}
}
