/*
 * Builds the login request body from the cached client code and the OS info. It tells ParamBase to
 * POST this body to the login endpoint and parse the reply as a LoginResponse.
 */
using System;
using App.Data.Cache;
using App.Api.Base;
using App.Util;

namespace App.Api.Users
{
	/// <summary>
	/// APIパラメータ
	/// </summary>
	public sealed class LoginPostParam : ParamBase
	{
		/// <summary>クライアントコード</summary>
		public string client_code;
		/// <summary>OSバージョン情報</summary>
		public string client_os_info;		

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
        public LoginPostParam()
		{
			// On a first launch there is no cached user yet, so initial user data is created
			// first. client_code below is then read from that new data.
			if(MonsumCache.UserData == null) {
			    MonsumCache.CreateInitUserData();
			}
			client_code = MonsumCache.UserData.client_code;
			client_os_info = APIUtil.OperatingSystemInfo;

		}

		/// <summary>
		/// APIのURLを取得
		/// </summary>
		/// <returns>API呼び出しの際の引数</returns>
		public override string GetUrl()
		{

			return "/api/v1/users/login.json";
		}
		
		/// <summary>
		/// HttpMethodを取得
		/// </summary>
		/// <returns>HttpMethod</returns>
		public override HttpMethod GetMethod()
		{
			return HttpMethod.Post;
		}
		
		/// <summary>
		/// レスポンスの型を取得
		/// </summary>
		/// <returns>レスポンスの型</returns>
		public override Type GetResponseType()
		{
			return typeof(LoginResponse);
		}
	}
}
