using App.Api.Base;
using App.Api.DomainModel;
using App.Data.Cache;
using App.Util;

namespace App.Api.Users
{
	/// <summary>
	/// APIレスポンス
	/// </summary>
	public sealed class RegistrationResponse : ResponseBase
	{
	    /// <summary>ユーザー情報</summary>
	    public User user;

		/// <summary>ユーザー識別ID</summary>
		public string uid;

	}
}
