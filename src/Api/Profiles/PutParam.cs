/*
 * Builds the PUT that updates the profile name and comment. Both fields start null and are set by
 * the caller after the empty constructor runs.
 */
using App.Api.Base;
using System;

namespace App.Api.Profiles
{

    /// <summary>
    /// プロフィール更新
    /// </summary>
    public sealed class PutParam : ParamBase
    {

      public string name;

      public string comment;

      public PutParam()
      {
      }

      public override string GetUrl()
      {
        return "/api/v1/profiles.json";
      }

      public override HttpMethod GetMethod()
      {
        return HttpMethod.Put;
      }

      public override Type GetResponseType()
      {
        return typeof(PutResponse);
      }
    }
}
