/*
 * Names the discard-sell endpoint, DELETE and DiscardSellResponse as the reply type for the
 * selected ids.
 */
using System;
using App.Api.Base;

namespace App.Api.Fireball
{
    public sealed class DiscardSellDeleteParam : ParamBase
    {
        public int[] selected_ids;

        public override string GetUrl() { return "/api/v1/fireball/discard_sell.json"; }

        public override HttpMethod GetMethod() { return HttpMethod.Delete; }

        public override Type GetResponseType() { return typeof(DiscardSellResponse); }
    }
}
