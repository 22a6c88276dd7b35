/*
 * Names the combine endpoint, PUT and CombineResponse as the reply type for a request that carries
 * a base id and selected ids.
 */
using System;
using App.Api.Base;

namespace App.Api.Fireball
{
    public sealed class CombinePutParam : ParamBase
    {
        public int based_acardship_id;
        public int[] selected_ids;

        public override string GetUrl() { return "/api/v1/fireball/combine.json"; }

        public override HttpMethod GetMethod() { return HttpMethod.Put; }

        public override Type GetResponseType() { return typeof(CombineResponse); }
    }
}
