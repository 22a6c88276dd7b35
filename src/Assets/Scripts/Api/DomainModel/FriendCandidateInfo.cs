/*
 * Serializable record of a user offered as a friend candidate, holding profile fields and a
 * support character, with no logic of its own.
 */
using System;

namespace App.Api.DomainModel
{
	/// <summary>
	/// フレンド候補情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class FriendCandidateInfo
	{
		public int from_user_id;
		public int search_number;
		public string name;
		public int rank;
		public long last_accessed_at;
		public string comment;
		public string equipment_key;
		public SupportCharacterInfo support_character;
	}
}
