/*
 * Builds the POST that records a mission as opened. The constructor takes nothing, so mission_key
 * stays null until the caller assigns it before sending.
 */
using App.Api.Base;
using System;

namespace App.Api.Missions
{
    /// <summary>
    /// ミッションを表示する
    /// </summary>
    public sealed class OpenPostParam : ParamBase
    {
        /// <summary>
        /// キー
        /// </summary>
        public string mission_key;

        public OpenPostParam()
        {
        }

        public override string GetUrl()
        {
            return "/api/v1/missions/opened.json";
        }

        public override HttpMethod GetMethod()
        {
            return HttpMethod.Post;
        }

        public override Type GetResponseType()
        {
            return typeof(DefaultResponse);
        }
    }
}
