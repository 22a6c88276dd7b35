/*
 * Serves as the reply to a friend box expansion. UpdateDynamicData updates the cached friend
 * limits and item amounts, then refreshes the menu header.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;

namespace App.Api.Profiles.Vars
{
    public sealed class ExpandFriendBoxResponse : ResponseBase
    {
        /// <summary>
        /// フレンドの最大値
        /// </summary>
        public int max_friend;

        /// <summary>
        /// アイテム情報リスト
        /// </summary>
        public ItemAmountInfo[] item_amount_infos;

        /// <summary>
        /// DynamicDataを更新する
        /// </summary>
        public void UpdateDynamicData()
        {
            MonsumCache.DynamicData.max_friend = max_friend;
            // Adds the configured expand_friend_box_once_num rather than assigning, so each call
            // grows the value again: a step of 5 turns 10 into 15, and a second call turns it into
            // 20.
            MonsumCache.DynamicData.max_expand_friend_box += MonsumCache.StaticData.game_config.expand_friend_box_once_num;
            MonsumCache.DynamicData.item_amount_infos = item_amount_infos;

            GlobalMenuController.Instance.RefreshHeader();
        }
    }
}
