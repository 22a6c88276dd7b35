/*
 * Describes one medal shop exchange slot: its cost, item, exchange limits and remaining time. The
 * remaining time is relative to LastUpdateTime, which the constructor sets to the current Unix
 * time. InPublishing measures the time elapsed since the object was built against time_left.
 * Exchange limits treat an exchange_max of 0 as unlimited, and the tab fields are parsed into
 * enums on each access.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Localize;
using App.Util;
using UnityEngine;

namespace App.Api.DomainModel
{
    /// <summary>
    /// メダルショップのスケジュール情報
    /// </summary>
    [Serializable]
    public sealed class MedalShopSchedule
    {
        private const int DefaultOnceMaxExchange = 999; // 交換数が無制限の場合、暫定で999とする
        private const int EverydayPublishingTimeLeft = -1; // 毎日開催の場合の残り時間

        public int id;
        public string tab_type;
        public string content_tab_type;
        public string target_item_key;
        public int cost;
        public GiftshipInfo giftship_info;
        public int exchange_max;
        public int exchange_count;
        public string end_time_value;
        public int time_left; // 残り時間秒

        /// <summary>
        /// タブ種別
        /// </summary>
        public MedalShopTabType MedalShopTabType
        {
            // Enum.Parse throws when tab_type is null or not a member name; the same holds for
            // content_tab_type below.
            get { return (MedalShopTabType) Enum.Parse(typeof (MedalShopTabType), tab_type); }
        }

        /// <summary>
        ///  スケジュール一覧表示の種別
        /// </summary>
        public MedalShopContentTabType MedalShopContentTabType
        {
            get { return (MedalShopContentTabType) Enum.Parse(typeof (MedalShopContentTabType), content_tab_type); }
        }

        public MedalShopSchedule()
        {
            LastUpdateTime = DateTimeUtil.UnixNow;
        }

        /// <summary>
        /// 一度に交換できる最大数
        /// </summary>
        public int OnceMaxExchange
        {
            get
            {
                // Example traces: exchange_max 0 gives 999 whatever exchange_count is; max 5 with
                // count 3 gives 2; max 5 with count 5 or more gives 0.
                if (exchange_max == 0)
                {
                    return DefaultOnceMaxExchange;
                }
                if (exchange_max > exchange_count)
                {
                    return exchange_max - exchange_count;
                }

                return 0;
            }
        }

        /// <summary>
        /// 交換の個数に限度があるかどうか.
        /// </summary>
        public bool IsCountLimited
        {
            get { return 0 < exchange_max; }
        }

        /// <summary>
        /// 残り交換可能数
        /// </summary>
        public int RemainingMaxExchange
        {
            // Unlike OnceMaxExchange, an unlimited slot (exchange_max 0) yields 0 here.
            get { return Math.Max(exchange_max - exchange_count, 0); }
        }

        /// <summary>
        /// 必要枚数+単位
        /// </summary>
        public string MedalAmountWithUnit
        {
            get { return string.Format("{0}{1}", cost, MonsumLocalization.Get(LocalizationKey.medal_unit)); }
        }

        /// <summary>
        /// 残り交換可能数+単位
        /// </summary>
        public string RemainingMaxExchangeWithUnit
        {
            // Uses OnceMaxExchange, so an unlimited slot shows 999 followed by the item unit.
            get { return string.Format("{0}{1}", OnceMaxExchange, MonsumLocalization.Get(LocalizationKey.default_item_unit)); }
        }

        /// <summary>
        /// メダル
        /// </summary>
        public ItemInfo NeedMedal
        {
            // First throws InvalidOperationException when no item matches target_item_key.
            get { return ItemInfo.All.First(x => x.key == target_item_key); }
        }

        /// <summary>
        /// 開催中かどうか
        /// </summary>
        public bool InPublishing
        {
            get
            {
                if (EverydayPublishing)
                {
                    return true;
                }

                // Example: time_left 3600 with the object built at T gives true until T+3599 and
                // false from T+3600. A time_left of 0 is always false.
                return (DateTimeUtil.UnixNow - LastUpdateTime) < time_left;
            }
        }

        /// <summary>
        /// 毎日開催かどうか
        /// </summary>
        public bool EverydayPublishing
        {
            get { return time_left == EverydayPublishingTimeLeft; }
        }

        /// <summary>
        /// メダル交換終了時間を表示するかどうか判定.
        /// </summary>
        public bool ShowEndTime
        {
            get { return !string.IsNullOrEmpty(end_time_value); }
        }

        public long LastUpdateTime { get; set; }
    }
}
