/*
 * Builds one deck's row of member views from a deck record and the user's characters, and reports
 * the deck's summed hit points. CreateInstance sets DeckInfo and then UserCharacterInfos. Each
 * setter calls ShowDeck, which does nothing until both values are non-null; otherwise it destroys
 * and rebuilds every member view, so assigning either value later redraws the row. Clicks and long
 * presses on a member are passed upward with that slot's character, and clicks also carry the slot
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Define;
using App.Define.Character;
using App.Define.Resource;
using App.Localize;
using UnityEngine;

namespace App.View.Character.EditDeck
{
	internal sealed class DeckView : MonoBehaviour
	{
		private static readonly string PrefabPath = ALBELOREnumEx.StringValue(PrefabDirectoryPath.ViewCharacterEditDeck) + typeof (DeckView).Name;
		private const int HorizontalSideMargin = 30;

		private DeckInfo _deckInfo;
		private UserCharacterInfo[] _userCharacterInfos;

		private enum Controls
		{
			[StringValue("DeckName/Label")]
			DeckNameLabel,

			[StringValue("Container")]
			Container
		}

		internal DeckInfo DeckInfo
		{
			get
			{
				return _deckInfo;
			}
			set
			{
				_deckInfo = value;
				ShowDeck();
			}
		}

		private UserCharacterInfo[] UserCharacterInfos
		{
			get
			{
				return _userCharacterInfos;
			}
			set
			{
				_userCharacterInfos = value;
				ShowDeck();
			}
		}

		internal int TotalHp
		{
			get
			{
				// Slots holding -1 are empty and skipped. Every other id must exist in
				// UserCharacterInfos, since First throws when nothing matches.
				return DeckInfo.user_character_info_ids.Where(x => x != -1).Sum(x => UserCharacterInfos.First(y => y.id == x).hit_point);
			}
		}

		internal Action<UserCharacterInfo, int> OnIconClick { get; set; }

		internal Action<UserCharacterInfo> OnIconLongPress { get; set; }

		private List<DeckMemberView> deckMemberViewList = new List<DeckMemberView>();

		internal static DeckView CreateInstance(GameObject parent, DeckInfo deckInfo, UserCharacterInfo[] userCharacterInfos)
		{
			var prefab = Resources.Load<GameObject>(PrefabPath);
			var instance = NGUITools.AddChild(parent, prefab);
			var view = instance.GetComponent<DeckView>();
			view.DeckInfo = deckInfo;
			view.UserCharacterInfos = userCharacterInfos;
			return view;
		}

		/// <summary>
		/// ShowDeck also applies this widget's height to each newly built member, so a rebuilt row
		/// keeps the last height set here.
		/// </summary>
		internal void SetHeight(int height)
		{
			GetComponent<UIWidget>().height = height;
			deckMemberViewList.ForEach(x => x.SetHeight(height));
		}

		private void ShowDeck()
		{
			if (DeckInfo == null || UserCharacterInfos == null)
			{
				return;
			}

			// 各DeckMemberViewを表示
			var containerGO = this.FindChildGO(Controls.Container);
			NGUITools.DestroyChildren(containerGO.transform);
			deckMemberViewList.Clear();
			var widget = GetComponent<UIWidget>();
			var deckMemberTypes = Enum.GetValues(typeof(DeckMemberType)).Cast<DeckMemberType>().ToArray();
			// This is integer arithmetic. With width 960 and four member types, (960 - 60) / 4 -
			// 50 - 136 = 39; slot 1 then starts at 123 + (186 + 58.5) * 1 = 367.5, which is
			// truncated to 367.
			var memberViewMargin = (widget.width - HorizontalSideMargin * 2) / deckMemberTypes.Count() - 50 - 136;
			deckMemberTypes.ForEachWithIndex((x, i) =>
			{
				var memberViewOriginX = 123.0 + (186 + memberViewMargin * 1.5) * i;

				// Slot i reads user_character_info_ids[i], so the id array must be at least as
				// long as DeckMemberType has members. An empty slot (-1) or an id with no match
				// gives a null character.
				var chara = UserCharacterInfos.FirstOrDefault(y => y.id == DeckInfo.user_character_info_ids[i]);
				var deckMemberView = DeckMemberView.CreateInstance(containerGO, x, chara, (int)memberViewOriginX);
				// chara and i are captured per slot, so each member reports its own character and
				// position.
				deckMemberView.OnIconClick = () =>
				{
					if (OnIconClick != null)
					{
						OnIconClick(chara, i);
					}
				};
				deckMemberView.OnIconLongPress = () =>
				{
					if (OnIconLongPress != null)
					{
						OnIconLongPress(chara);
					}
				};
				deckMemberViewList.Add(deckMemberView);
				deckMemberView.SetHeight(GetComponent<UIWidget>().height);
			});

			// デッキの名前を表示
			this.GetChildComponent<UILabel>(Controls.DeckNameLabel).text = MonsumLocalization.Get(LocalizationKey.deck) + (DeckInfo.position + 1);
		}
	}
}
