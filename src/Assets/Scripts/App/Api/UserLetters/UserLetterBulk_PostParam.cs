using System;
using App.Api.Base;
using App.Api.DomainModel;
using UnityEngine;

namespace App.Api.UserLetters
{
	/// <summary>
	/// APIパラメータ
	/// </summary>
	public sealed class UserLetterBulkPostParam : ParamBase
	{
		/// <summary>
		/// インスタンスを生成します。
		/// </summary>
		public UserLetterBulkPostParam()
		{
		}

		/// <summary>
		/// APIのURLを取得
		/// </summary>
		/// <returns>API呼び出しの際の引数</returns>
		public override string GetUrl()
		{
			return "/api/v1/user_letters/bulk.json";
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
			// The bulk POST sends no fields of its own. Its response also carries giftship_infos
			// and cannot_receive_chara_flag, which UserLetterResponse lacks.
			return typeof(UserLetterBulkResponse);
		}
	}
}
