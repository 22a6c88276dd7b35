/*
 * Requests quest progress with a parameterless GET. The reply, StatesGetResponse, lists quest
 * states and stage states.
 */
using App.Api.Base;
using System;

namespace App.Api.Quest
{
    /// <summary>
    /// クエスト進行状況取得.
    /// </summary>
    public sealed class StatesGetParam : ParamBase
    {
        public StatesGetParam()
        {
        }

        public override string GetUrl() {
            return "/api/v1/quest/states.json";
        }

        public override HttpMethod GetMethod() {
            return HttpMethod.Get;
        }

        public override Type GetResponseType() {
            return typeof(StatesGetResponse);
        }
    }
}
