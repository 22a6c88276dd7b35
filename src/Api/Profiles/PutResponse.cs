/*
 * Serves as the reply to a profile update. UpdateDynamicData copies the returned name and comment
 * into the cached header info, then refreshes the menu header.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Scene.Common;

namespace App.Api.Profiles
{
    public sealed class PutResponse : ResponseBase
    {

        public string name;

        public string comment;

        /// <summary>
        /// DynamicDataを更新する
        /// </summary>
        internal void UpdateDynamicData()
        {
            // A null or empty value leaves the cached field as it was instead of blanking it.
            if (!string.IsNullOrEmpty(name))
            {
                MonsumCache.DynamicData.header_info.nickname = name;
            }

            if (!string.IsNullOrEmpty(comment))
            {
                MonsumCache.DynamicData.header_info.comment = comment;
            }

            GlobalMenuController.Instance.RefreshHeader();
        }
    }
}
