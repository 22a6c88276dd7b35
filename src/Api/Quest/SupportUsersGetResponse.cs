/*
 * SupportUsersResponse is the reply of SupportUsersGetParam, an array of support user infos.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Quest
{
    public sealed class SupportUsersResponse : ResponseBase
    {
        public SupportUserInfo[] support_users;
    }
}
