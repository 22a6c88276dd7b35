/*
 * Requests the gacha list with a parameterless GET. Its reply type is the Gacha namespace's
 * GetResponse, which holds an array of gacha base infos.
 */
using System;
using App.Api.Base;

namespace App.Api.Gacha
{
	/// <summary>
	/// ガチャ取得
	/// </summary>
	public sealed class GetParam : ParamBase
	{
        public GetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/gacha.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Get;
        }

        public override Type GetResponseType()
        {
            return typeof(GetResponse);
        }
	}
}
