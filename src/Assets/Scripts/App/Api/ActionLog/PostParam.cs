/*
 * Request that posts one action-log entry: action_key carries the enum member's name rather than
 * its number, and the reply is a DefaultResponse, so its body goes unparsed.
 */
using System;
using App.Api.Base;
using App.Api.EnumModel;

namespace App.Api.ActionLog
{
    public sealed class PostParam : ParamBase
    {
        public string action_key;

        public PostParam(ActionLogType actionLog)
        {
            action_key = actionLog.ToString();
        }

        public override string GetUrl()
        {
            return "/api/v1/action_log.json";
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
