/*
 * Builds the party panel for one deck in multiplayer stage preparation. CreateInstance
 * instantiates the prefab under a parent and calls SetData, which stores the character list and
 * then assigns DeckInfo; that setter runs ShowDeck, which fills the Leader, Sub1 and Sub2 slots
 * with character icons. OnEnable wires a click stream on each slot button that forwards the slot's
 * current character to OnPartyCharacterIconClick. The character array must be in place before
 * DeckInfo is assigned, because ShowDeck does nothing while either is null.
 */
using System;
using System.Linq;
using App.Data.Master;
using App.Define;
using App.Localize;
using UnityEngine;
using App.Common;
using App.Api.DomainModel;
using App.Api.DomainModelDecorator;
using App.View.Character.Common;
using UniRx;

namespace App.View.StagePreparation
{
	/// <summary>
	/// マルチ用パーティ.
	/// </summary>
	internal sealed class StagePreparationMultiPlayerDeckView : MonoBehaviour
	{
		private const float DragThrethold = 50f;

		private const float AdjustScrollTime = 0.2f;
		
		/// <summary>
		/// Prefab path is the stage-preparation prefab directory plus this class's name, so the
		/// prefab asset must carry the same name.
		/// </summary>
		private static readonly string PrefabPath = (Define.Resource.PrefabDirectoryPath.ViewStagePreparation.StringValue() + typeof(StagePreparationMultiPlayerDeckView).Name);

		private App.Api.DomainModel.DeckInfo _deckInfo;

		internal App.Api.DomainModel.DeckInfo DeckInfo
		{
			get { return _deckInfo; }
			// Assigning a deck redraws the slots at once; assigning null leaves the existing icons
			// as they are, because ShowDeck returns early.
			set
			{
				_deckInfo = value;
				ShowDeck();
			}
		}

		internal int DeckNumber
		{
			set
			{
				// The label shows the localized deck word followed by the number, so a value of 2
				// gives that word with "2" appended.
				var name = this.GetChildComponent<UILabel>(Controls.LabelDeckName);
				name.text = MonsumLocalization.Get(LocalizationKey.deck) + value;
			}
		}

		internal Action<UserCharacterInfo> OnPartyCharacterIconClick { get; set; }
		
		/// <summary>
		/// The prefab is loaded on every call and is not cached, and the prefab root must carry
		/// this component for SetData to be reached.
		/// </summary>
		internal static StagePreparationMultiPlayerDeckView CreateInstance(GameObject parent, DeckInfo deckInfo, UserCharacterInfo[] userCharacterInfos)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var prefabGo = NGUITools.AddChild(parent, prefab);
			var script = prefabGo.GetComponent<StagePreparationMultiPlayerDeckView>();
			script.SetData(deckInfo, userCharacterInfos);
			return script;
		}

		private UserCharacterInfo[] userCharacterInfos;

		private void SetData(DeckInfo deckInfo, UserCharacterInfo[] userCharacterInfos)
		{
			this.userCharacterInfos = userCharacterInfos;
			// The array is stored first so that the DeckInfo setter, and through it ShowDeck, sees
			// both values as non-null.
			this.DeckInfo = deckInfo; // ここでビューを作る
		}
		

		private void ShowDeck()
		{
			if (this.DeckInfo == null || userCharacterInfos == null)
				return;

			// Index 0 goes to Leader and index 1 to Sub1, and every later index goes to Sub2, so a
			// fourth id would overwrite the third slot's character.
			this.DeckInfo.user_character_info_ids.ForEachWithIndex((x, i) =>
			{
				GameObject container;
				if (i == 0) {
					container = this.FindChildGO(Controls.Leader);
				} else if(i == 1) {
					container = this.FindChildGO(Controls.Sub1);
				} else {
					container = this.FindChildGO(Controls.Sub2);
				}

				var characterView = container.GetChildComponent<CharacterIconView>(typeof(CharacterIconView).Name);
				// An icon is created only the first time a slot is filled; later calls find it
				// again by its child name, which is the type name.
				if (characterView == null)
				{
					characterView = CharacterIconView.CreateInstance(container, false);
					// The icon is scaled to the container's width, so a 120-wide container holding
					// a 160-wide icon gives a scale of 0.75, with z left at 1.
					var scale = container.GetComponent<UIWidget>().width / (float)characterView.GetComponent<UIWidget>().width;
					characterView.transform.localScale = new Vector3(scale, scale, 1);
				}
				// When an id has no match in the array, FirstOrDefault yields null and the slot's
				// icon receives null.
				characterView.UserCharacterInfo = userCharacterInfos.FirstOrDefault(y => y.id == x);
			});
		}

		/// <summary>
		/// Child paths below this view's root, resolved through their StringValue attributes.
		/// </summary>
		private enum Controls
		{
			[StringValue("Panel/Container/DeckName/Label")]
			LabelDeckName,
			[StringValue("Panel/Container/Leader")]
			Leader,
			[StringValue("Panel/Container/Sub1")]
			Sub1,
			[StringValue("Panel/Container/Sub2")]
			Sub2,
			[StringValue("Panel/Container/Label")]
			LabelSupport,
			[StringValue("Panel/Container/Support")]
			Support,
			[StringValue("Panel/Container/BtnSelect")]
			BtnSelect,
			[StringValue("Panel/Container/BtnSelect/Label")]
			LabelBtnSelect
		}

		#region 初期化

		/// <summary>
		/// Each slot button gets its own click subscription, and AddTo ties that subscription's
		/// disposal to this component.
		/// </summary>
		private void OnEnable()
		{
			var leader = this.FindChildGO(Controls.Leader);
			var sub1 = this.FindChildGO(Controls.Sub1);
			var sub2 = this.FindChildGO(Controls.Sub2);

			InitIconObservable(leader);
			InitIconObservable(sub1);
			InitIconObservable(sub2);

		}

		private void InitIconObservable(GameObject iconContainer)
		{
			var btn = iconContainer.GetComponent<UIButton>();
			btn.OnClickAsObservableWithRepeatCommonChain(this, 0.05)
				.Subscribe(_ =>
				{
					// The character is read when the click happens, so it reflects the most recent
					// ShowDeck.
					var info = iconContainer.GetChildComponent<CharacterIconView>(typeof (CharacterIconView).Name).UserCharacterInfo;
					// Clicks on an empty slot, or clicks made while no handler is set, are
					// ignored.
					if (info != null && OnPartyCharacterIconClick != null)
						OnPartyCharacterIconClick(info);
				})
				.AddTo(this);
		}
		#endregion
	}
}
