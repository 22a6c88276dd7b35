using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Gacha
{
	/// <summary>
	/// ガチャを回す(ガチャにイベントで使用で着る通貨をプレイした数分だけ使う)レスポンス
	/// </summary>
	public sealed class PlayFriendPointResponse : ResponseBase
	{
		/// <summary>
		/// ガチャ結果のキャラクターレア度リスト
		/// </summary>
		public GachaResultInfo[] gacha_result_infos;

		/// <summary>
		/// ユーザーのキャラクター情報リスト
		/// </summary>
		public UserCharacterInfo[] user_character_infos;

		/// <summary>
		/// 交換したアイテム情報リスト
		/// </summary>
		public ItemAmountInfo[] item_amount_infos;
	}
}
