/*
 * Names the deck member endpoint, PUT and DeckMemberResponse as the reply type for a deck id with
 * character ids.
 */
using System;
using App.Api.Base;

namespace App.Api.Fireball
{
    public sealed class DeckMemberPutParam : ParamBase
    {
        public int id;
        public int[] user_character_info_ids;

        public override string GetUrl() { return "/api/v1/fireball/deck_member.json"; }

        public override HttpMethod GetMethod() { return HttpMethod.Put; }

        public override Type GetResponseType() { return typeof(DeckMemberResponse); }
    }
}
