using System;
using App.Api.Base;

namespace App.Api.UserLetters
{
	/// <summary>
	/// APIパラメータ
	/// </summary>
	public sealed class UserLetterPutParam : ParamBase
	{
		/// <summary>プレゼント受け取り対象のid</summary>
		public int id;

		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public UserLetterPutParam()
		{
		}

		/// <summary>
		/// APIのURLを取得
		/// </summary>
		/// <returns>API呼び出しの際の引数</returns>
		public override string GetUrl()
		{
			// The id goes into the path, e.g. id 42 gives /api/v1/user_letters/42.json. The
			// default 0 gives /api/v1/user_letters/0.json, so set id before the URL is built.
			return string.Format("/api/v1/user_letters/{0}.json", id);
		}
		
		/// <summary>
		/// HttpMethodを取得
		/// </summary>
		/// <returns>HttpMethod</returns>
		public override HttpMethod GetMethod()
		{
			return HttpMethod.Put;
		}
		
		/// <summary>
		/// レスポンスの型を取得
		/// </summary>
		/// <returns>レスポンスの型</returns>
		public override Type GetResponseType()
		{
			return typeof(UserLetterResponse);
		}
	}
}
