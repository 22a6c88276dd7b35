/*
 * Requests the medal shop schedule list with a parameterless GET. The reply type,
 * SchedulesResponse, holds only that array, which ExchangeResponse also returns after an exchange.
 */
using App.Api.Base;
using System;

namespace App.Api.MedalShop
{
    /// <summary>
    /// メダルショップスケジュール
    /// </summary>
    public sealed class SchedulesGetParam : ParamBase
    {
        public SchedulesGetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/medal_shop/schedules.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Get;
        }

        public override Type GetResponseType()
        {
            return typeof(SchedulesResponse);
        }
    }
}
