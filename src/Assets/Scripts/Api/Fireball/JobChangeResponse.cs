/*
 * Reply to the job change request. UpdateDynamicData overwrites both the cached character array
 * and the cached item array wholesale instead of merging.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;

namespace App.Api.Fireball
{
    public sealed class JobChangeResponse : ResponseBase
    {
        public UserCharacterInfo[] user_character_infos;

        // アイテムを消費するので、まとめてキャッシュを置き換える
        public ItemAmountInfo[] item_amount_infos;

        public void UpdateDynamicData()
        {
            MonsumCache.DynamicData.user_character_infos = this.user_character_infos;
            MonsumCache.DynamicData.item_amount_infos = this.item_amount_infos;
        }
    }
}
