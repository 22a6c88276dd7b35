/*
 * Maps a deck member role to the text of its localization key. Leader and Sub1 have their own
 * keys, and every other value, including any role added later, falls back to the sub2 key.
 */
using App.Localize;

namespace App.Define.Character
{
	/// <summary>
	/// キャラクターの表示の定義.
	/// </summary>
	public static class CharacterDefine
	{
		/// <summary>
		/// デッキのメンバーの役割の表示名のローカライズキー.
		/// </summary>
		public static string GetLocalizeKey(DeckMemberType type)
		{
			switch (type)
			{
				case DeckMemberType.Leader:
					return LocalizationKey.deck_member_type_leader.ToString();
				case DeckMemberType.Sub1:
					return LocalizationKey.deck_member_type_sub1.ToString();
				default:
					return LocalizationKey.deck_member_type_sub2.ToString();
			}
		}
	}
}
