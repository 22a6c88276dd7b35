/*
 * Pairs a user's identity and battle team number with one of that user's characters.
 */
using System;
using UnityEngine;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class BattleCharacterInfo
	{
		// ユーザーのUID
		public string uid;
		// ユーザーの名前
		public string user_name;
		// バトルにおいての左右両チームの番号
		public int player_num;
		// キャラクター情報
		public UserCharacterInfo user_character_info;

		public BattleCharacterInfo() {}
	}
}
