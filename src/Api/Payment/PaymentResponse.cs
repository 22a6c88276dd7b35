/*
 * Serves as the reply to a payment. UpdateDynamicData replaces the cached item amounts with the
 * returned ones, then asks the global menu to refresh its header.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;

namespace App.Api.Payment
{
    public sealed class PaymentResponse : ResponseBase
    {

        public ItemAmountInfo[] item_amount_infos;

        /// <summary>
        /// DynamicDataを更新する
        /// </summary>
        public void UpdateDynamicData() {
            MonsumCache.DynamicData.item_amount_infos = item_amount_infos;
            GlobalMenuController.Instance.RefreshHeader();
        }
    }
}
