/*
 * Requests the user's owned card list with a GET, using the default constructor. The reply,
 * UesrCharacterInfosResponse, can then write the list into the cache.
 */
using System;
using App.Api.Base;

namespace App.Api.Fireball
{
    /// <summary>
    /// 手持ちカードリスト情報取得.
    /// </summary>
    public sealed class UserCharacterInfosGetParam : ParamBase
    {
        public override string GetUrl()
        {
            return "/api/v1/fireball/user_character_infos.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Get;
        }

        public override Type GetResponseType()
        {
            return typeof(UesrCharacterInfosResponse);
        }
    }
}
