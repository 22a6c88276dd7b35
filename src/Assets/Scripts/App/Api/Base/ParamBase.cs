/*
 * Describes one API call: its path, HTTP method and response type. Its public fields form the JSON
 * body and feed the auth token.
 */
using System;

namespace App.Api.Base
{
    [Serializable]
    public abstract class ParamBase
    {
        protected ParamBase()
        {
        }

        // 共通
        public abstract string GetUrl();

        public abstract HttpMethod GetMethod();

        public abstract Type GetResponseType();
    }
}
