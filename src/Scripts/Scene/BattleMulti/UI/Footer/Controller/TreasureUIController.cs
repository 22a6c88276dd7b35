/*
 * Keeps the bronze, silver and gold treasure counters in the battle footer and reports where each
 * treasure icon sits relative to the battle UI root's transform. InitData must set the labels to
 * "0" before IncreaseTreasureAmount, which parses the current label text and writes back the sum.
 */
namespace App.Scene.Battle.UI.Footer
{
	using App.Api.EnumModel;
	using App.Common;
	using App.Util;
	using App.View.Common;
	using UnityEngine;

	public class TreasureUIController : MonoBehaviour
	{
		[SerializeField]
		private GameObject bronce_treasure;

		[SerializeField]
		private GameObject silver_treasure;

		[SerializeField]
		private GameObject gold_treasure;

		public MonsumGameFontLabel bronce_label;

		public MonsumGameFontLabel silver_label;
		
		public MonsumGameFontLabel gold_label;

		public void InitData()
		{
			this.bronce_label.text = "0";
			this.silver_label.text = "0";
			this.gold_label.text = "0";
		}

		public void IncreaseTreasureAmount(RewardBoxColor rewardType, int amount)
		{
			switch (rewardType)
			{
				case RewardBoxColor.bronze:
					{
						// Example: a label of "2" plus an amount of 3 gives "5". Any other reward
						// color leaves all three labels unchanged.
						this.bronce_label.text = (int.Parse(this.bronce_label.text) + amount).ToString();
						break;
					}
				case RewardBoxColor.silver:
					{
						this.silver_label.text = (int.Parse(this.silver_label.text) + amount).ToString();
						break;
					}
				case RewardBoxColor.gold:
					{
						this.gold_label.text = (int.Parse(this.gold_label.text) + amount).ToString();
						break;
					}
			}
		}

		public Vector3 GetWorldPosition(RewardBoxColor rewardType)
		{
			Transform parent = MasterController.Instance.battleUIController.transform;
			if (rewardType == RewardBoxColor.bronze)
			{
				return this.bronce_treasure.transform.GetLocalPosRelativeParent(parent);
			}
			else if (rewardType == RewardBoxColor.silver)
			{
				return this.silver_treasure.transform.GetLocalPosRelativeParent(parent);
			}
			else
			{
				return this.gold_treasure.transform.GetLocalPosRelativeParent(parent);
			}
		}
	}
}
