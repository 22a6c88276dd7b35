/*
 * Builds the PUT that spends an item to raise the character box limit, keeping only the item's
 * key. The reply, ExpandCharacterBoxResponse, carries the new limit.
 */
using App.Api.Base;
using App.Api.DomainModel;
using System;

namespace App.Api.Profiles.Vars
{
    /// <summary>
    /// カードボックス拡張
    /// </summary>
    public sealed class ExpandCharacterBoxPutParam : ParamBase
    {
        public string item_key;

        /// <summary>
        /// Reads key immediately, so a null itemInfo throws here in the constructor.
        /// </summary>
        public ExpandCharacterBoxPutParam(ItemInfo itemInfo)
        {
            this.item_key = itemInfo.key;
        }

        public override string GetUrl()
        {
            return "/api/v1/profiles/vars/acards_possess_max_expand.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(ExpandCharacterBoxResponse);
        }
    }
}
