/*
 * Serves as the reply to a stamina recovery. UpdateDynamicData puts the returned stamina into the
 * cached header info and replaces the item amounts before refreshing the menu header.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;

namespace App.Api.Profiles.Vars
{
    public sealed class StaminaRecoveryResponse : ResponseBase
    {
        /// <summary>
        /// 現在のスタミナ量
        /// </summary>
        public int current_stamina;

        /// <summary>
        /// アイテム情報リスト
        /// </summary>
        public ItemAmountInfo[] item_amount_infos;

        /// <summary>
        /// DynamicDataを更新する
        /// </summary>
        public void UpdateDynamicData()
        {
            MonsumCache.DynamicData.header_info.current_stamina = current_stamina;
            MonsumCache.DynamicData.item_amount_infos = item_amount_infos;

            // Called last, once the cache already holds the new stamina and item amounts.
            GlobalMenuController.Instance.RefreshHeader();
        }
    }
}
