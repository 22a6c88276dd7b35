using App.Util;

namespace App.Define
{
	/// <summary>
	/// Scene・View定義.
	/// </summary>
	public enum SceneViewTypes
	{
		/// <summary>
		/// 未指定.
		/// </summary>
		None = -1,

		/// <summary>
		/// 勧告画面.
		/// </summary>
		PurcharseNoticeSceneView,

		/// <summary>
		/// 利用規約同意確認画面.
		/// </summary>
		TermsOfUseSceneView,

		/// <summary>
		/// TitleScene.
		/// </summary>
		TitleSceneView,

		/// <summary>
		/// ダウンロード画面.
		/// </summary>
		DownloadSceneView,

		/// <summary>
		/// HomeScene.
		/// </summary>
		HomeSceneView,

		/// <summary>
		/// ミッション画面.
		/// </summary>
		MissionSceneView,

		/// <summary>
		/// クエスト選択画面.
		/// </summary>
		QuestSelectSceneView,

		/// <summary>
		/// ステージ選択画面.
		/// </summary>
		StageSelectSceneView,

		/// <summary>
		/// サポートキャラクター選択画面.
		/// </summary>
		SupportUserSelectSceneView,

		/// <summary>
		/// ステージ準備画面.
		/// </summary>
		StagePreparationSceneView,

		/// <summary>
		/// マルチプレイ部屋選択画面.
		/// </summary>
		StagePreparationMultiRoomSelectSceneView,

		/// <summary>
		/// マルチプレイ部屋画面.
		/// </summary>
		StagePreparationMultiRoomSceneView,

		/// <summary>
		/// バトル画面.
		/// </summary>
		BattleSceneView,

		/// <summary>
		/// バトルリザルト1画面.
		/// </summary>
		BattleResult1SceneView,

		/// <summary>
		/// バトルリザルト2画面.
		/// </summary>
		BattleResult2SceneView,

		/// <summary>
		/// バトルリザルト画面(マルチプレイ).
		/// </summary>
		BattleResultMultiPlaySceneView,

		/// <summary>
		/// 助っ人選択画面.
		/// </summary>
		SupportUserListSceneView,

		/// <summary>
		/// 編成画面.
		/// </summary>
		EditDeckSceneView,

		/// <summary>
		/// 転職ベースキャラ選択画面.
		/// </summary>
		JobChangeBaseSelectSceneView,

		/// <summary>
		/// 転職後ジョブ選択画面.
		/// </summary>
		JobChangeJobSelectSceneView,

		/// <summary>
		/// 転職実行確認画面.
		/// </summary>
		JobChangeConfirmSceneView,

		/// <summary>
		/// 転職演出画面.
		/// </summary>
		JobChangeAnimationSceneView,

		/// <summary>
		/// キャラ詳細画面.
		/// </summary>
		CharacterDetailSceneView,

		/// <summary>
		/// キャラ詳細カード画面.
		/// </summary>
		CharacterDetailCardSceneView,

		/// <summary>
		/// キャラBOX画面.
		/// </summary>
		CharacterBoxSceneView,

		/// <summary>
		/// キャラ売却選択画面.
		/// </summary>
		CharacterSellSelectSceneView,

		/// <summary>
		/// 合成実行確認画面.
		/// </summary>
		SynthesisConfirmSceneView,

		/// <summary>
		/// 合成対象選択画面.
		/// </summary>
		SynthesisSelectSceneView,

		/// <summary>
		/// 合成結果画面.
		/// </summary>
		SynthesisResultSceneView,

		/// <summary>
		/// アイテム画面.
		/// </summary>
		ItemListSceneView,

		/// <summary>
		/// ガチャ画面.
		/// </summary>
		GachaSceneView,

		/// <summary>
		/// ガチャ演出画面.
		/// </summary>
		GachaAnimationSceneView,

		/// <summary>
		/// キャラ獲得演出画面.
		/// </summary>
		GachaGetAnimationSceneView,

		/// <summary>
		/// ガチャ結果画面.
		/// </summary>
		GachaResultSceneView,

		/// <summary>
		/// メダル交換所画面.
		/// </summary>
		MedalExchangeSceneView,

		/// <summary>
		/// メダル交換所イベント画面.
		/// </summary>
		MedalExchangeEventSceneView,

		/// <summary>
		/// フレンドメニュー画面.
		/// </summary>
		FriendMenuSceneView,

		/// <summary>
		/// フレンドリスト画面.
		/// </summary>
		FriendListSceneView,

		/// <summary>
		/// 検索ウィンドウ.
		/// </summary>
		FriendSearchSceneView,

		/// <summary>
		/// フレンド検索結果画面.
		/// </summary>
		FriendSearchResultSceneView,

		/// <summary>
		/// フレンド申請一覧画面.
		/// </summary>
		FriendRequestListSceneView,

		/// <summary>
		/// フレンド招待画面.
		/// </summary>
		FriendInviteSceneView,

		/// <summary>
		/// その他・重要なお知らせ画面.
		/// </summary>
		ImportantTermSceneView,

		/// <summary>
		/// 環境設定画面.
		/// </summary>
		GameSettingSceneView,

		/// <summary>
		/// ユーザー情報画面.
		/// </summary>
		UserInfoSceneView,

		/// <summary>
		/// ユーザー情報編集画面.
		/// </summary>
		UserInfoUpdateSceneView,

		/// <summary>
		/// その他画面.
		/// </summary>
		OtherSceneView,

		/// <summary>
		/// ログインボーナス報酬画面.
		/// </summary>
		LoginBonusSceneView,
	}
}
