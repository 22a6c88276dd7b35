/*
 * A gift entry whose object_type selects which static list object_key is searched: items, acard
 * characters or weapons. Content returns the matching object, ItemName and LoadTexture cast it to
 * that type, and NameWithAmount adds the count.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using UnityEngine;

namespace App.Api.DomainModel
{
	/// <summary>
	/// ギフト情報ドメインモデル
	/// </summary>
	[Serializable]
	public sealed class GiftshipInfo
	{
		public string name;
		public string object_type;
		public string object_key;
		public int amount;
		public bool new_flag;

		#region Property

		/// <summary>
		/// ギフトの種類
		/// </summary>
		public GiftObjectType GiftObjectType
		{
			// Parsed on every read; throws if object_type is null or names no member.
			get { return (GiftObjectType) Enum.Parse(typeof (GiftObjectType), object_type); }
		}

		/// <summary>
		/// 内容物
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public object Content
		{
			get
			{
				switch (GiftObjectType)
				{
					case GiftObjectType.item:
						// First throws when no item has the key, unlike the FirstOrDefault lookups
						// used elsewhere.
						return ItemInfo.All.First(x => x.key == object_key);
					case GiftObjectType.acard:
						return CharacterInfo.GetItem(object_key);
					case GiftObjectType.weapon:
						return WeaponInfo.All.First(x => x.key == object_key);
					default:
						// Reached for any GiftObjectType member other than these three.
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// アイテム名称
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		public string ItemName
		{
			get
			{
				switch (GiftObjectType)
				{
					case GiftObjectType.item:
						// Each branch reads Content again, which re-parses the type and searches
						// the list a second time.
						return ((ItemInfo) Content).name;
					case GiftObjectType.acard:
						return ((CharacterInfo) Content).name;
					case GiftObjectType.weapon:
						return ((WeaponInfo) Content).name;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// 獲得数を含むアイテム名称
		/// </summary>
		public string NameWithAmount
		{
			// Example: the name Potion with amount 3 gives Potion x3.
			get { return string.Format("{0} x{1}", ItemName, amount); }
		}

		#endregion

		#region Method

		/// <summary>
		/// テクスチャの読み込み
		/// </summary>
		/// <param name="completion">完了時に呼び出されるコールバック</param>
		public void LoadTexture(Action<Texture> completion)
		{
			// Items and characters load asynchronously and call completion later. Weapons already
			// hold a texture, so completion runs before this method returns.
			switch (GiftObjectType)
			{
				case GiftObjectType.item:
					((ItemInfo) Content).LoadTextureAsync(completion);
					break;
				case GiftObjectType.acard:
					((CharacterInfo) Content).LoadCardTextureAsync(completion);
					break;
				case GiftObjectType.weapon:
					completion(((WeaponInfo) Content).Texture);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion
	}
}
