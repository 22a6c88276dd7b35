/*
 * Login result holding the user id, search number and tutorial flag, plus helpers derived from
 * them.
 */
using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Util;

namespace App.Api.Users
{
	/// <summary>
	/// APIレスポンス
	/// </summary>
	public sealed class LoginResponse : ResponseBase
	{
		/// <summary>ユーザー識別ID</summary>
		public string uid;
        public int  search_number;

        public bool tutorial_battle_complete_flag;

        /// <summary>
        /// A null or empty uid counts as a new user.
        /// </summary>
        public bool IsNewUser
		{
			get {
				return string.IsNullOrEmpty(uid);
			}
		}
        /// <summary>
        /// Builds a fresh User on every read from the cached client_code and this search_number.
        /// MonsumCache.UserData must not be null.
        /// </summary>
        public User UserData
        {
            get
            {
                var user = new User();
                user.client_code = MonsumCache.UserData.client_code;
                user.search_number = this.search_number;
                return user;
            }
        }
	}
}
