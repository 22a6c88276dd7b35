/*
 * Builds the PUT that spends an item to enlarge the friend box, keeping just the item's key. It
 * mirrors ExpandCharacterBoxPutParam, with its own path and ExpandFriendBoxResponse as the reply.
 */
using App.Api.Base;
using App.Api.DomainModel;
using System;

namespace App.Api.Profiles.Vars
{
    /// <summary>
    /// フレンドボックス拡張
    /// </summary>
    public sealed class ExpandFriendBoxPutParam : ParamBase
    {
        public string item_key;

        /// <summary>
        /// A null itemInfo throws here when key is read.
        /// </summary>
        public ExpandFriendBoxPutParam(ItemInfo itemInfo)
        {
            this.item_key = itemInfo.key;
        }

        public override string GetUrl()
        {
            return "/api/v1/profiles/vars/friend_box_expand.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(ExpandFriendBoxResponse);
        }
    }
}
