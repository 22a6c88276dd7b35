/*
 * Builds the PUT that spends an item to restore stamina, keeping just the item's key. The reply,
 * StaminaRecoveryResponse, carries the resulting stamina.
 */
using App.Api.Base;
using App.Api.DomainModel;
using System;

namespace App.Api.Profiles.Vars
{
    /// <summary>
    /// スタミナ回復
    /// </summary>
    public sealed class StaminaRecoveryPutParam : ParamBase
    {
        public string item_key;

        /// <summary>
        /// A null itemInfo throws here when key is read.
        /// </summary>
        public StaminaRecoveryPutParam(ItemInfo itemInfo)
        {
            this.item_key = itemInfo.key;
        }

        public override string GetUrl()
        {
            return "/api/v1/profiles/vars/stamina_recovery.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(StaminaRecoveryResponse);
        }
    }
}
