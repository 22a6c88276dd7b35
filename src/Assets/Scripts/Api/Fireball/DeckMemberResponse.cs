/*
 * Reply to the deck member request; it carries one deck.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Fireball
{
    public sealed class DeckMemberResponse : ResponseBase
    {
        public DeckInfo deck_info;
    }
}
