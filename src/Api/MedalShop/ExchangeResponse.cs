/*
 * Holds the result of a medal exchange. UpdateDynamicData copies its item amounts and letters into
 * MonsumCache and sets the global menu's gift count from the letters.
 */
using System.Linq;
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;

namespace App.Api.MedalShop
{
    public sealed class ExchangeResponse : ResponseBase
    {
        /// <summary>
        /// 交換したアイテム情報リスト
        /// </summary>
        public ItemAmountInfo[] item_amount_infos;

        /// <summary>
        /// メールリスト
        /// </summary>
        public UserLetter[] user_letters;

        /// <summary>
        /// メダルショップスケジュールリスト
        /// </summary>
        public MedalShopSchedule[] medal_shop_schedules;

        /// <summary>
        /// イベント発生フラグ
        /// 達成数が０に到達したものがあれば true
        /// </summary>
        public bool event_flag;

        public void UpdateDynamicData() {
            MonsumCache.DynamicData.item_amount_infos = item_amount_infos;
            // Counts the same array that the next line stores, so the count and the cache agree. A
            // null user_letters throws here, after the item amounts have already been replaced.
            GlobalMenuController.Instance.GiftNum = user_letters.Count();
            MonsumCache.UserLetters = user_letters;
        }
    }
}
