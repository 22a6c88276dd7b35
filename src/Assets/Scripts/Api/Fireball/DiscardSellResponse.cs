/*
 * Reply to the discard-sell request. UpdateDynamicData replaces the cached character array with
 * the returned one, then recomputes item amounts on the client from the characters passed in.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Util;

namespace App.Api.Fireball
{
    public sealed class DiscardSellResponse : ResponseBase
    {
        public UserCharacterInfo[] user_character_infos;

        public void UpdateDynamicData(UserCharacterInfo[] targetUserCharacterInfos)
        {
            // DynamicDataの更新
            MonsumCache.DynamicData.user_character_infos = this.user_character_infos;

            // アイテム数の繰り上がりなどを考慮してクライアント側で再計算
            MedalSaleAllocation.UpdateItemAmountInfo(targetUserCharacterInfos);
        }
    }
}
