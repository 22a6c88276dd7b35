/*
 * Builds the PUT that locks one owned card, writing the card's id into the URL path.
 */
using App.Api.Base;
using System;

using Type = System.Type;

namespace App.Api.Fireball.Acardships
{
    /// <summary>
    /// カードをロックする
    /// </summary>
    public sealed class LockPutParam : ParamBase
    {
        public int id;

        /// <summary>
        /// Stores the card's user character id, which GetUrl formats into the path.
        /// </summary>
        public LockPutParam(int user_character_id)
        {
            id = user_character_id;
        }

        public override string GetUrl()
        {
            // For example, id 42 gives /api/v1/fireball/acardships/42/lock.json.
            return string.Format("/api/v1/fireball/acardships/{0}/lock.json", this.id);
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Put;
        }

        public override Type GetResponseType()
        {
            return typeof(DefaultResponse);
        }
    }
}
