/*
 * Spawns a discount badge from a prefab under a parent and fills its two labels. One shows either
 * a first-play-only text or the number of remaining discounted plays, and the other shows the
 * cost.
 */
namespace App.View.Gacha
{
	#region Unity Component

	using UnityEngine;

	internal sealed class DiscountIcon : MonoBehaviour
	{
		private static readonly string PrefabPath
			= Define.Resource.PrefabDirectoryPath.ViewGacha.StringValue()
				+ typeof(DiscountIcon).Name;

		/// <summary>
		/// The prefab is loaded on first access and cached in this static field for all later
		/// instances.
		/// </summary>
		private static GameObject _prefab;
		private static GameObject Prefab
		{
			get
			{
				if (_prefab == null)
				{
					_prefab = Resources.Load<GameObject>(PrefabPath);
				}
				return _prefab;
			}
		}
		internal static DiscountIcon CreateInstance(GameObject parent)
		{
			var instance = NGUITools.AddChild(parent, Prefab);
			var result = instance.GetComponent<DiscountIcon>();

			return result;
		}

		internal void SetData(
			int maxCount,
			int playCount,
			int cost)
		{
			// A maxCount of one means the discount applies to the first play only, so no remaining
			// count is shown. Otherwise the label shows maxCount minus playCount; for example, 5
			// and 2 give 3.
			if (maxCount == 1)
			{
				this.GetChildComponent<UILabel>(Controls.LabelCount).text
					= Localize.MonsumLocalization.Get(Localize.LocalizationKey.gacha_discount_btn_only_first);
			}
			else
			{
				this.GetChildComponent<UILabel>(Controls.LabelCount).text
					= Localize.MonsumLocalization.GetWithFormat(Localize.LocalizationKey.gacha_discount_btn_remain_count, maxCount - playCount);
			}

			this.GetChildComponent<UILabel>(Controls.LabelCost).text
				= Localize.MonsumLocalization.GetWithFormat(Localize.LocalizationKey.gacha_discount_btn_cost, cost);
		}

		#region NGUI Controls

		private enum Controls
		{
			// ReSharper disable InconsistentNaming
			[StringValue("LabelCount")]
			LabelCount,

			[StringValue("LabelCost")]
			LabelCost
		}

		#endregion
	}

	#endregion
}
