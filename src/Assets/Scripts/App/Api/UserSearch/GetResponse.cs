using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.UserSearch
{
	/// <summary>
	/// APIレスポンス
	/// </summary>
	public sealed class GetResponse : ResponseBase
	{
		/// <summary>フレンド候補ユーザ情報</summary>
		public FriendCandidateInfo friend_candidate_info;
	}
}
