/*
 * Builds the POST that exchanges medals for several shop items at once, each ExchangeParam naming
 * a product and a quantity. An optional event key can tie the exchange to a running event, and the
 * reply is read as ExchangeResponse.
 */
using System;
using App.Api.Base;

namespace App.Api.MedalShop
{
    /// <summary>
    /// メダル交換
    /// </summary>
    public sealed class ExchangePostParam : ParamBase
    {
        /// <summary>
        /// メダル交換リクエストパラメータリスト
        /// </summary>
        public ExchangeParam[] exchange_params;

        /// <summary>
        /// 開催中のイベントキー
        /// </summary>
        public string event_key;

        /// <summary>
        /// eventKey is null when omitted; the array reference is stored as passed.
        /// </summary>
        public ExchangePostParam(ExchangeParam[] exchangeParams, string eventKey = null)
        {
            this.exchange_params = exchangeParams;
            this.event_key = eventKey;
        }

        public override string GetUrl()
        {
            return "/api/v1/medal_shop/exchange.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(ExchangeResponse);
        }
    }
}
