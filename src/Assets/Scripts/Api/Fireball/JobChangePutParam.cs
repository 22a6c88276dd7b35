/*
 * Names the job change endpoint, PUT and JobChangeResponse as the reply type. The dry_run flag is
 * sent as a string.
 */
using System;
using App.Api.Base;

namespace App.Api.Fireball
{
    public sealed class JobChangePutParam : ParamBase
    {
        public long based_acardship_id;
        public string next_character_key;
        public string dry_run;

        public override string GetUrl() { return "/api/v1/fireball/job_change.json"; }
        public override HttpMethod GetMethod() { return HttpMethod.Put; }
        public override Type GetResponseType() { return typeof(JobChangeResponse); }
    }
}
