/*
 * Serializable quest state that turns a stamina cost into a boosted value and a color-tagged
 * display string, and uses its time offsets to decide whether the quest is shown and whether it
 * has opened. The two timing checks add time_open or time_left to a fetch time passed in by the
 * caller, convert the sum with DateTimeUtil.CreateDateTime, and compare it with the current UTC
 * time.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Localize;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    [Serializable]
	public sealed class QuestStateInfo
	{
		public QuestStateInfo ()
		{

		}

        public string key;
        public string quest_type;
        public int position;
        public string attribute_type;
        public string character_key;
        public string name;
        public string description;
		public string item_key;
        public bool guerrilla_flag;
		//表示開始からの秒数
        public long time_open;
		//表示終了までの秒数
        public long time_left;
        public bool always_publishing_flag;
        public QuestBoostInfo[] quest_boost_infos;
        public long quest_boost_time_left;
        public GiftshipInfo quest_achieve_giftship_info;
		public bool achieved_flag;

        public QuestType QuestType {
            get { return (QuestType)Enum.Parse (typeof(QuestType), quest_type); }
        }

		public int GetCalculatedCost(int cost)
		{
            // Only the first stamina boost counts; its increase_ratio scales the cost and the
            // result is floored, so cost 15 with ratio 0.5 gives 7. With no stamina boost the cost
            // is returned unchanged.
            var quest_boost_info = quest_boost_infos.FirstOrDefault(x => x.QuestBoostType == QuestBoostType.stamina);
            if (quest_boost_info != null)
            {
                return Mathf.FloorToInt(cost * quest_boost_info.increase_ratio);
			}
			else
			{
				return cost;
			}
		}

		/// <summary>
		/// 冒険のスタミナ消費値を表示形式にして返す.
		/// </summary>
		/// <returns>The calculated cost string.</returns>
		/// <param name="cost">Cost.</param>
		/// <param name="colorChange">If set to <c>true</c> color change.</param>
		public string GetCalculatedCostString(int cost, bool colorChange = false)
		{
			var calculatedCost = GetCalculatedCost(cost);
			// Green only when colorChange is set and the boosted cost is lower than the base cost;
			// otherwise white, inside the [rrggbb]...[-] color markup.
			var color = calculatedCost >= cost || !colorChange ? "ffffff" : "00ff00";
			return string.Format("[{0}]{1}[-]", color, calculatedCost);
		}

		public string GetCalculatedCostStringWithLabel(int cost)
		{
			return string.Format("{0}:{1}", MonsumLocalization.Get(LocalizationKey.stamina), GetCalculatedCostString(cost, true));
		}

		public string GetDefaultCostStringWithLabel(int cost)
		{
			return string.Format("{0}:{1}", MonsumLocalization.Get(LocalizationKey.stamina), string.Format("[{0}]{1}[-]", "ffffff", cost));
		}

        public bool GetNeedDisplay(long dataGetTime)
        {
            // Always-published quests always show; others show only when time_left is nonzero and
            // fetch time plus time_left still lies after the current UTC time.
            return (always_publishing_flag || (!always_publishing_flag && time_left != 0 &&
                                               (DateTimeUtil.CreateDateTime(dataGetTime + time_left) - DateTime.Now.ToUniversalTime())
                                               .TotalSeconds > 0));
        }

        public bool PastOpenTime(long dataGetTime)
        {
            // A zero or negative time_open counts as already open.
            if (time_open <= 0L) return true;
            
            return (DateTimeUtil.CreateDateTime(dataGetTime + time_open) - DateTime.Now.ToUniversalTime()).TotalSeconds <=
                0;
        }
    }
}
