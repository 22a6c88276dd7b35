/*
 * Serves as the reply of UserCharacterInfosGetParam. UpdateDynamicData replaces the cached user
 * character list with the returned array and refreshes no header.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;

namespace App.Api.Fireball
{
    public sealed class UesrCharacterInfosResponse : ResponseBase
    {
        /// <summary>
        /// カード情報リスト
        /// </summary>
        public UserCharacterInfo[] user_character_infos;

        public void UpdateDynamicData()
        {
            MonsumCache.DynamicData.user_character_infos = user_character_infos;
        }
    }
}
