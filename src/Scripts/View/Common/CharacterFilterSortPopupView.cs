/*
 * Loads and instantiates a popup prefab, wires its rarity and "other" filter buttons as
 * multi-select toggles and its sort buttons as a single-select group, then hands the prefab to
 * PopupManager as the popup body. The current selections live in local lists and a local variable
 * that the button callbacks capture, so each popup instance works on its own copies of the arrays
 * passed in. Only the select button reports back: it closes the popup and then calls onClose with
 * the current selections. Cancel closes without calling onClose. ShowPopup is the entry point
 * because ShowPopupInner works on the child hierarchy of the freshly instantiated prefab.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using App.Define;
using App.Define.Character;
using App.Define.Resource;
using App.Localize;
using App.Manager;
using App.View.Common;
using App.View.Window;
using Object = UnityEngine.Object;

namespace App.View.Common
{
	/// <summary>
	/// キャラクターのフィルタ・ソート用ポップアップ.
	/// </summary>
	sealed class CharacterFilterSortPopupView : MonoBehaviour
	{
		/// <summary>
		/// Prefabへのリソースパス.
		/// </summary>
		static readonly string PrefabPath = PrefabDirectoryPath.ViewCommon.StringValue() + typeof(CharacterFilterSortPopupView).Name;

		/// <summary>
		/// キャラクターのフィルタ・ソート用ポップアップを表示する.
		/// </summary>
		/// <param name="rarities"> The rarities. </param>
		/// <param name="others"> The others. </param>
		/// <param name="sortType"> Type of the sort. </param>
		/// <param name="isSupport"> The is support. </param>
		/// <param name="onClose"> The on close. </param>
		public static void ShowPopup(FilterRarityType[] rarities, FilterOtherType[] others, SortType sortType, bool isSupport, Action<FilterRarityType[], FilterOtherType[], SortType> onClose)
		{
			// Each call loads the prefab from Resources and creates a new instance, which
			// ShowPopupInner then configures.
			var go = Object.Instantiate(Resources.Load<GameObject>(PrefabPath));
			var popup = go.GetComponent<CharacterFilterSortPopupView>();
			popup.ShowPopupInner(rarities, others, sortType, isSupport, onClose);
		}

		/// <summary>
		/// ポップアップの中身を設定して表示する.
		/// </summary>
		/// <param name="rarities"> The rarities. </param>
		/// <param name="others"> The others. </param>
		/// <param name="sortType"> Type of the sort. </param>
		/// <param name="isSupport"> The is support. </param>
		/// <param name="onClose"> The on close. </param>
		void ShowPopupInner(FilterRarityType[] rarities, FilterOtherType[] others, SortType sortType, bool isSupport, Action<FilterRarityType[], FilterOtherType[], SortType> onClose)
		{
			// In support mode the "other" filter section and its border are hidden, and the sort
			// title is re-anchored to the rarity section so the layout closes the gap. The
			// created-order sort button is also hidden, but it stays in sortButtons below.
			if (isSupport)
			{
				// サポート時はその他フィルタと作成順ソートを表示しない
				this.FindChildGO(Controls.FilterBorder1).SetActive(false);
				this.FindChildGO(Controls.Other).SetActive(false);
				var sortTitle = this.GetChildComponent<UIWidget>(Controls.SortTitle);
				var rarityRoot = this.FindChild(Controls.Rarity);
				sortTitle.topAnchor.target = rarityRoot;
				sortTitle.bottomAnchor.target = rarityRoot;
				sortTitle.ResetAndUpdateAnchors();
				this.FindChildGO(Controls.BtnSortCreated).SetActive(false);
			}

			// レアリティフィルタ
			var selectedFilterRarities = rarities.ToList();
			// The incoming array was copied into a list, so toggling never modifies the caller's
			// array; List.Remove drops one occurrence per click if the input held duplicates.
			var rarityButtons = new []
			{
				this.GetChildComponent<CharacterFilterRarityButton>(Controls.BtnRarity1),
				this.GetChildComponent<CharacterFilterRarityButton>(Controls.BtnRarity2),
				this.GetChildComponent<CharacterFilterRarityButton>(Controls.BtnRarity3),
				this.GetChildComponent<CharacterFilterRarityButton>(Controls.BtnRarity4),
				this.GetChildComponent<CharacterFilterRarityButton>(Controls.BtnRarity5),
				this.GetChildComponent<CharacterFilterRarityButton>(Controls.BtnRarity6),
			};
			rarityButtons.ForEach(x =>
			{
				// The initial highlight reflects whether this button's rarity is in the passed
				// set.
				x.IsSelected = selectedFilterRarities.Contains(x.FilterRarityType);
				x.OnClick = () =>
				{
					// Each click only toggles this rarity's membership in the shared list; this
					// handler does not assign IsSelected.
					if (selectedFilterRarities.Contains(x.FilterRarityType))
					{
						selectedFilterRarities.Remove(x.FilterRarityType);
					}
					else
					{
						selectedFilterRarities.Add(x.FilterRarityType);
					}
				};
			});

			// その他フィルタ
			var selectedFilterOthers = others.ToList();
			// Uses the same multi-select pattern as rarity, for the locked and new filters, on its
			// own list copy.
			var otherButtons = new []
			{
				this.GetChildComponent<CharacterFilterOtherButton>(Controls.BtnOtherLocked),
				this.GetChildComponent<CharacterFilterOtherButton>(Controls.BtnOtherNew),
			};
			otherButtons.ForEach(x =>
			{
				x.IsSelected = selectedFilterOthers.Contains(x.FilterOtherType);
				x.OnClick = () =>
				{
					if (selectedFilterOthers.Contains(x.FilterOtherType))
					{
						selectedFilterOthers.Remove(x.FilterOtherType);
					}
					else
					{
						selectedFilterOthers.Add(x.FilterOtherType);
					}
				};
			});

			// ソート（単一選択）
			var selectedSortType = sortType;
			// Sorting is single-select: every sort button's handler overwrites the captured local
			// selectedSortType.
			var sortButtons = new []
			{
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortRole),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortLevel),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortHitPoint),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortPhysicsAttack),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortPhysicsDefense),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortMagicAttack),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortMagicDefense),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortLocomotion),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortRarity),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortJob),
				this.GetChildComponent<CharacterSortButton>(Controls.BtnSortCreated),
			};
			sortButtons.ForEach(x =>
			{
				// For example, if sortType is Level, only the Level button starts selected; a
				// sortType that matches no button leaves every button deselected.
				x.IsSelected = x.SortType == selectedSortType;
				x.OnClick = () =>
				{
					selectedSortType = x.SortType;
					// After a click every button, including the clicked one, is re-evaluated, so
					// only buttons whose SortType equals the new value show as selected. A
					// selected CharacterSortButton ignores taps, so the current choice cannot be
					// clicked again.
					sortButtons.ForEach(y =>
					{
						y.IsSelected = y.SortType == selectedSortType;
					});
				};
			});

			// Shows this instance's GameObject as the popup body with a positive select button and
			// a negative cancel button.
			PopupManager.Instance.ShowContents(LocalizationKey.popup_title_filter_sort,
				new PopupButtonInfo
				{
					ButtonBgType	= PopupButtonBgType.BtnPositive,
					TitleKey		= LocalizationKey.btn_select,
					OnClick			= () =>
					{
						// onClose runs in the Close completion callback, so the caller receives
						// the results only after the popup has closed; ToArray hands over fresh
						// arrays detached from the internal lists.
						PopupManager.Instance.Close(() =>
						{
							onClose(selectedFilterRarities.ToArray(), selectedFilterOthers.ToArray(), selectedSortType);
						});
					},
				},
				new PopupButtonInfo
				{
					ButtonBgType	= PopupButtonBgType.BtnNegative,
					TitleKey		= LocalizationKey.btn_cancel,
					OnClick			= () =>
					{
						// Passing null means onClose is never invoked, and any selections made in
						// the popup are discarded.
						PopupManager.Instance.Close(null);
					},
				},
				false, true, gameObject, null);
		}

		/// <summary>
		/// コントロール列挙体.
		/// </summary>
		private enum Controls
		{
			/// <summary>
			/// Each StringValue is a hierarchy path under the popup root that is looked up through
			/// FindChild, FindChildGO and GetChildComponent; it must match the prefab's child
			/// names.
			/// </summary>
			[StringValue("Rarity/1")]
			BtnRarity1,

			[StringValue("Rarity/2")]
			BtnRarity2,

			[StringValue("Rarity/3")]
			BtnRarity3,

			[StringValue("Rarity/4")]
			BtnRarity4,

			[StringValue("Rarity/5")]
			BtnRarity5,

			[StringValue("Rarity/6")]
			BtnRarity6,

			[StringValue("Other/Locked")]
			BtnOtherLocked,

			[StringValue("Other/New")]
			BtnOtherNew,

			[StringValue("Sort/Role")]
			BtnSortRole,

			[StringValue("Sort/Level")]
			BtnSortLevel,

			[StringValue("Sort/HitPoint")]
			BtnSortHitPoint,

			/// <summary>
			/// These paths follow the prefab's child names exactly as they stand, which can differ
			/// in spelling from the enum member names.
			/// </summary>
			[StringValue("Sort/PysicsAttack")]
			BtnSortPhysicsAttack,

			[StringValue("Sort/PysicsDefense")]
			BtnSortPhysicsDefense,

			[StringValue("Sort/MagicAttack")]
			BtnSortMagicAttack,

			[StringValue("Sort/MagicDefense")]
			BtnSortMagicDefense,

			[StringValue("Sort/Locomotion")]
			BtnSortLocomotion,

			[StringValue("Sort/Rarity")]
			BtnSortRarity,

			[StringValue("Sort/Job")]
			BtnSortJob,

			[StringValue("Sort/Created")]
			BtnSortCreated,

			[StringValue("Rarity")]
			Rarity,

			[StringValue("Border1")]
			FilterBorder1,

			[StringValue("Other")]
			Other,

			[StringValue("SortTitle")]
			SortTitle,

		}
	}
}
