/*
 * Requests the home screen data with a parameterless GET on the v4 path. The reply, HomeResponse,
 * bundles header, page, login bonus, waiting quest and notice-count fields.
 */
using System;
using App.Api.Base;

namespace App.Api.Home
{
    public sealed class HomeGetParam : ParamBase
    {
        public HomeGetParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v4/home.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Get;
        }

        public override Type GetResponseType()
        {
            return typeof(HomeResponse);
        }
    }
}
