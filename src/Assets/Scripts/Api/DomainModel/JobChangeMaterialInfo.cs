/*
 * Job change cost made of up to four material items (proof, crystal, book and jewel), each with a
 * key and a required amount. Each item property resolves its key in the static item list, and each
 * IsEnough check compares the required amount with the owned count. IsEnoughMaterials requires all
 * four checks to pass.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
	/// <summary>
	/// 転職マテリアル情報
	/// </summary>
	[Serializable]
	public sealed class JobChangeMaterialInfo
	{
		public string job_key;
		public string official_rarity_key;
		public string proof_item_key;
		public int proof_item_amount;
		public string crystal_item_key;
		public int crystal_item_amount;
		public string book_item_key;
		public int book_item_amount;
		public string jewel_item_key;
		public int jewel_item_amount;

#region Property

		/// <summary>
		/// 証アイテム情報
		/// </summary>
		public ItemInfo ProofItemInfo
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == proof_item_key); }
		}

		/// <summary>
		/// 結晶アイテム情報
		/// </summary>
		public ItemInfo CrystalItemInfo
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == crystal_item_key); }
		}

		/// <summary>
		/// 本アイテム情報
		/// </summary>
		public ItemInfo BookItemInfo
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == book_item_key); }
		}

		/// <summary>
		/// 宝玉アイテム情報
		/// </summary>
		public ItemInfo JewelItemInfo
		{
			get { return ItemInfo.All.FirstOrDefault(x => x.key == jewel_item_key); }
		}

		/// <summary>
		/// 全マテリアルが十分か
		/// </summary>
		public bool IsEnoughMaterials
		{
			// Stops at the first shortage. Each check repeats its lookup on every call.
			get { return IsEnoughProofs && IsEnoughCrystals && IsEnoughJewels && IsEnoughBooks; }
		}

		/// <summary>
		/// 証アイテムが十分か
		/// </summary>
		public bool IsEnoughProofs
		{
			get
			{
				// A null key or a key with no matching item counts as satisfied, so an unset slot
				// never blocks the result. The crystal, jewel and book checks follow the same
				// rule.
				if (ProofItemInfo == null)
				{
					return true;
				}
				// Example: needing 5 while owning 3 gives false. The owned count is 0 when no
				// amount entry exists.
				return proof_item_amount <= ProofItemInfo.Amount;
			}
		}

		/// <summary>
		/// 結晶アイテムが十分か
		/// </summary>
		public bool IsEnoughCrystals
		{
			get
			{
				if (CrystalItemInfo == null)
				{
					return true;
				}
				return crystal_item_amount <= CrystalItemInfo.Amount;
			}
		}

		/// <summary>
		/// 宝玉アイテムが十分か
		/// </summary>
		public bool IsEnoughJewels
		{
			get
			{
				if (JewelItemInfo == null)
				{
					return true;
				}
				return jewel_item_amount <= JewelItemInfo.Amount;
			}
		}

		/// <summary>
		/// 本アイテムが十分か
		/// </summary>
		public bool IsEnoughBooks
		{
			get
			{
				if (BookItemInfo == null)
				{
					return true;
				}
				return book_item_amount <= BookItemInfo.Amount;
			}
		}

		/// <summary>
		/// 必要なアイテム種類数
		/// </summary>
		public int RequiredTypeCount
		{
			get
			{
				var typeCount = 0;
				// Counts non-null keys without checking that they resolve to an item, while
				// ItemInfos drops unresolved ones, so the two can differ. An empty string also
				// counts.
				if (proof_item_key != null)
				{
					typeCount++;
				}
				if (crystal_item_key != null)
				{
					typeCount++;
				}
				if (jewel_item_key != null)
				{
					typeCount++;
				}
				if (book_item_key != null)
				{
					typeCount++;
				}
				return typeCount;
			}
		}

		/// <summary>
		/// ItemInfo情報リスト
		/// </summary>
		public ItemInfo[] ItemInfos
		{
			// The order is proof, crystal, jewel, book, skipping any slot whose lookup returned
			// null.
			get { return new ItemInfo[] {ProofItemInfo, CrystalItemInfo, JewelItemInfo, BookItemInfo}.Where(x => x != null).ToArray(); }
		}

#endregion
	}
}
