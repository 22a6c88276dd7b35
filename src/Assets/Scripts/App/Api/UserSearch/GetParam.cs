using System;
using App.Api.Base;

namespace App.Api.UserSearch
{
	/// <summary>
	/// APIパラメータ
	/// </summary>
	public sealed class GetParam : ParamBase
    {
        /// <summary>サーチ番号</summary>
        public int search_number;
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        /// <param name="searchNumber">検索対象</param>
        public GetParam(int searchNumber)
		{
            this.search_number = searchNumber;
		}
		
		/// <summary>
		/// APIのURLを取得
		/// </summary>
		/// <returns>API呼び出しの際の引数</returns>
		public override string GetUrl()
		{
			// search_number is placed in the path, not a query string, e.g. 123 gives
			// /api/v1/user_search/123.json. A negative number is formatted with a leading minus
			// sign.
			return string.Format("/api/v1/user_search/{0}.json", search_number);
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
			return typeof(GetResponse);
		}
	}
}
