/*
 * A deck is an ordered list of user character ids, with EmptyUserCharacterInfoId marking an empty
 * slot. Its properties resolve those ids against MonsumCache.DynamicData on each read, and
 * UpdateDynamicCache writes the deck back into that cache.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class DeckInfo
	{
		public const int EmptyUserCharacterInfoId = -1;
		public int id;
		public int position;
		public int[] user_character_info_ids;
	
		public DeckInfo ()
		{
		}
	
		/// <summary>
		/// キャラクターの並び順と、デッキ編成が変わったら取る
		/// </summary>
		/// <value>デッキ編成ごとの一致キー</value>
		internal string ArrangementIdentificationKey
		{
			get
			{
				// The ids are joined with hyphens, so the key changes whenever membership or order
				// changes. Ids 12, 5, 7 give 12-5-7, and an empty slot adds its -1, as in 12--1-7.
				return this.user_character_info_ids.Select (x => x.ToString ()).StringJoin ("-");
			}
		}

		/// <summary>
		/// デッキ情報が編成されているかどうか
		/// </summary>
		/// <value>全て埋まっていたらtrue</value>
		internal bool IsCompletion
		{
			get
			{
				// Also true for an empty array, since All holds when there are no elements.
				return this.user_character_info_ids.All (x => x != EmptyUserCharacterInfoId);
			}
		}

		/// <summary>
		/// 先頭キャラクター
		/// </summary>
		internal UserCharacterInfo LeaderCharacter
		{
			get
			{
				// First throws InvalidOperationException on an empty deck. The result is null when
				// no cached user character has the first id.
				var leaderId = this.user_character_info_ids.First ();
				return MonsumCache.DynamicData.user_character_infos.FirstOrDefault (y => y.id == leaderId);
			}
		}

		/// <summary>
		/// デッキ情報に含まれているキャラクターの一覧
		/// </summary>
		internal UserCharacterInfo[] UserCharacterInfos
		{
			get
			{
				// Keeps one entry per slot, with null where no cached character matches, so
				// indices line up with user_character_info_ids.
				return this.user_character_info_ids.Select (x =>
					MonsumCache.DynamicData.user_character_infos.FirstOrDefault (y => y.id == x)
				).ToArray ();
			}
		}


#region Cache
		/// <summary>
		/// 個別でデッキを更新するときに呼び出す
		/// </summary>
		public void UpdateDynamicCache ()
		{
			var cache = MonsumCache.DynamicData;
			var index = cache.deck_infos.IndexWhere (x => x.id == this.id);
			// A deck whose id is not already in the cache is ignored, not added. On a match, the
			// entry is replaced by this instance and the cache is assigned back through
			// MonsumCache.DynamicData.
			if (index != -1) {
				cache.deck_infos [index] = this;
				MonsumCache.DynamicData = cache;
			}
		}
#endregion

	}
}
