using System;
using App.Api.Base;

namespace App.Api.UserLetters
{
	/// <summary>
	/// APIパラメータ
	/// </summary>
	public sealed class GetParam : ParamBase
	{
		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public GetParam()
		{
		}
		/// <summary>
		/// APIのURLを取得
		/// </summary>
		/// <returns>API呼び出しの際の引数</returns>
		public override string GetUrl()
		{
			return "/api/v1/user_letters.json";
		}
		
		/// <summary>
		/// HttpMethodを取得
		/// </summary>
		/// <returns>HttpMethod</returns>
		public override HttpMethod GetMethod()
		{
			return HttpMethod.Get;
		}
		
		/// <summary>
		/// レスポンスの型を取得
		/// </summary>
		/// <returns>レスポンスの型</returns>
		public override Type GetResponseType()
		{
			// The list GET shares UserLetterResponse with the single-letter PUT, so both refresh
			// the cache through the same UpdateDynamicData.
			return typeof(UserLetterResponse);
		}
	}
}
