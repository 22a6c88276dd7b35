/*
 * Base for every API response. JsonUtility fills the body fields, then ApiClient sets
 * ResponseHeaders, and that setter derives the status code, static data hash, update flags,
 * mission reward count and goodbye flag. ApiClient reads these values to decide on update popups,
 * static data refetches and goodbye handling, and it sets RequestUnixTime itself.
 */
using App.Api.Client;
using App.Data.Cache;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace App.Api.Base
{
    [Serializable]
    public abstract class ResponseBase
    {
        private Dictionary<string, string> _responseHeaders;
        /// <summary>
        /// -1 means no X-MISSION-REWARD-RECEIVABLE-COUNT header was received; only the
        /// ResponseHeaders setter changes it.
        /// </summary>
        private int _missionRewardRecievableCount = -1;

        // GOODBYE情報
        public GoodbyeInfo goodbye_info;

        public ErrorInfoDomainModel error;

        protected ResponseBase()
        {
        }

        public Dictionary<string, string> ResponseHeaders
        {
            get
            {
                return _responseHeaders;
            }
            set
            {
                _responseHeaders = value;
                // STATUS and X-STATICDATA-HASH are read by indexer, so headers lacking either
                // throw KeyNotFoundException; the other headers are optional.
                HttpStatusCode = ExtractStatusCodeFromHttpHeaders(value["STATUS"]);
                StaticDataHash = value["X-STATICDATA-HASH"];
                NeedsAppUpdate = StringFlagToBoolean(value, "X-NEEDS-APP-UPDATE");
                NeedsResourceUpdate =
                    StringFlagToBoolean(value, "X-NEEDS-RESOURCE-UPDATE");
                if (value.ContainsKey("X-MISSION-REWARD-RECEIVABLE-COUNT"))
                {
                    MissionRewardRecievableCount =
                        Int32.Parse(value["X-MISSION-REWARD-RECEIVABLE-COUNT"]);
                }
                IsGoodbye = value.ContainsKey("X-GOODBYE-FLAG") && value["X-GOODBYE-FLAG"] == "true";
            }
        }

        public int HttpStatusCode { get; protected set; }
        public string StaticDataHash { get; protected set; }
        public bool NeedsAppUpdate { get; protected set; }
        public bool NeedsResourceUpdate { get; protected set; }

        public int MissionRewardRecievableCount
        {
            get
            {
                return _missionRewardRecievableCount;
            }
            private set
            {
                _missionRewardRecievableCount = value;
            }
        }

        public long RequestUnixTime { get; set; }

        // GOODBYE判定
        public bool IsGoodbye { get; set; }

        private int ExtractStatusCodeFromHttpHeaders(string headerStatus)
        {
            // Takes the first run of three digits, so "HTTP/1.1 200 OK" yields 200, because "1.1"
            // has no three consecutive digits.
            var match = Regex.Match(headerStatus, @"\d{3}");
            return Int32.Parse(match.Value);
        }

        private bool StringFlagToBoolean(
            Dictionary<string, string> headers, string key)
        {
            // Only the exact lowercase text "true" counts; a missing key, "True" or "1" all give
            // false.
            return headers.ContainsKey(key) && headers[key] == "true";
        }

    }
}
