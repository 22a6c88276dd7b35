/*
 * Holds the letter list, item amounts and characters returned by letter requests.
 * UpdateDynamicData stores them in MonsumCache and updates the menu's gift count and both stone
 * amounts.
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
	public sealed class UserLetterResponse : ResponseBase
	{
		/// <summary>ユーザプレゼント情報リスト</summary>
		public UserLetter[] user_letters;
		/// <summary>アイテム数リスト</summary>
		public ItemAmountInfo[] item_amount_infos;
		/// <summary>キャラクターリスト</summary>
		public UserCharacterInfo[] user_character_infos;
		
		/// <summary>
		/// GiftNum is set to the length of the new letter list. Both stone amounts are read from
		/// GameConfig.Cache after the cache writes above.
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
