/*
 * Serves as the reply to a character box expansion. UpdateDynamicData overwrites the cached
 * max_character and item amounts with the returned values, then refreshes the menu header.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;

namespace App.Api.Profiles.Vars
{
    public sealed class ExpandCharacterBoxResponse : ResponseBase
    {
        /// <summary>
        /// カードボックスの最大値
        /// </summary>
        public int max_character;

        /// <summary>
        /// アイテム情報リスト
        /// </summary>
        public ItemAmountInfo[] item_amount_infos;

        /// <summary>
        /// DynamicDataを更新する
        /// </summary>
        public void UpdateDynamicData()
        {
            // Both writes are plain assignments, so repeating the call leaves the cache the same.
            MonsumCache.DynamicData.max_character = max_character;
            MonsumCache.DynamicData.item_amount_infos = item_amount_infos;

            GlobalMenuController.Instance.RefreshHeader();
        }
    }
}
