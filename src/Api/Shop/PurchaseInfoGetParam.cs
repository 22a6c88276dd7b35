/*
 * Requests the user's purchase limit info with a parameterless GET. The reply,
 * PurchaseInfoGetResponse, also works out from an age type how much more may be spent.
 */
using System;
using App.Api.Base;

namespace App.Api.Shop
{
	/// <summary>
	/// ユーザーの課金上限情報取得
	/// </summary>
	public sealed class PurchaseInfoGetParam : ParamBase
	{
        public PurchaseInfoGetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/shop/purchase_info.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Get;
        }

        public override Type GetResponseType()
        {
            return typeof(PurchaseInfoGetResponse);
        }
	}
}
