/*
 * Serializable record of an existing friend, holding profile fields, a favorite flag and a support
 * character, with no derived values.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// フレンド情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class FriendShipInfo
	{
		public int friend_user_id;
		public int search_number;
		public string name;
		public int rank;
		public long last_accessed_at;
		public string comment;
		public string equipment_key;
		public bool favorite_flag;
		public SupportCharacterInfo support_character;
	}
}
