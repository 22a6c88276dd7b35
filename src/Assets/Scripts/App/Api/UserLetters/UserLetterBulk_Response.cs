/*
 * Holds the result of receiving letters in bulk. UpdateDynamicData copies the new letter, item and
 * character lists into MonsumCache and refreshes the menu's gift and stone counters.
 */
using System.Linq;
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;
using UnityEngine;

namespace App.Api.UserLetters
{
	/// <summary>
	/// APIレスポンス
	/// </summary>
	public sealed class UserLetterBulkResponse : ResponseBase
	{
		/// <summary>プレゼント箱受け取り情報リスト</summary>
		public GiftshipInfo[] giftship_infos;
		/// <summary>ユーザプレゼント情報リスト</summary>
		public UserLetter[] user_letters;
		/// <summary>キャラクター受け取りセレクトフラグ</summary>
		public bool cannot_receive_chara_flag;
		/// <summary>アイテム数リスト</summary>
		public ItemAmountInfo[] item_amount_infos;
		/// <summary>キャラクターリスト</summary>
		public UserCharacterInfo[] user_character_infos;
		
		/// <summary>
		/// Only three of the five fields are stored; giftship_infos and cannot_receive_chara_flag
		/// are not used here. A null user_letters makes Count() throw, and by then the cache has
		/// already been overwritten.
		/// </summary>
		public void UpdateDynamicData()
		{
			MonsumCache.UserLetters = user_letters;
			MonsumCache.DynamicData.item_amount_infos = item_amount_infos;
			MonsumCache.DynamicData.user_character_infos = user_character_infos;
			GlobalMenuController.Instance.GiftNum = user_letters.Count();
			GlobalMenuController.Instance.ChargeStone = GameConfig.Cache.ChargeStone.Amount;
			GlobalMenuController.Instance.FreeStone = GameConfig.Cache.FreeStone.Amount;
		}
	}
}
