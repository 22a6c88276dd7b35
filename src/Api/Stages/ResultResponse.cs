/*
 * Holds what the server returns after a stage result is posted: the stage name, reward lists,
 * experience, rank-ups, support users, item amounts, characters and friend count. Its only logic,
 * IsMultiPlayReward, tells callers whether the multiplayer reward list has any entries.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Stages
{
	/// <summary>
	/// APIレスポンス
	/// </summary>
	public sealed class ResultResponse : ResponseBase
	{
        /// <summary>ステージ名</summary>
        public string stage_name;

        /// <summary>ドロップ報酬情報リスト</summary>
        public DropRewardItemInfo[] drop_reward_item_infos;

        /// <summary>討伐報酬情報リスト</summary>
        public SubmissionRewardItemInfo[] submission_reward_item_infos;

        /// <summary>初回クリア報酬情報リスト</summary>
        public FirstClearRewardItemInfo[] first_clear_reward_item_infos;

        /// <summary>マルチプレイ向け報酬情報</summary>
        public MultiPlayRewardInfo[] multi_play_reward_infos;

        /// <summary>獲得経験値</summary>
        public int reward_exp;

        /// <summary>ランクアップ情報リスト</summary>
        public RankupInfo[] rankup_infos;

        /// <summary>サポートユーザ情報リスト</summary>
        public SupportUserInfo[] support_user_infos;

        /// <summary>アイテム数情報リスト</summary>
        public ItemAmountInfo[] item_amount_infos;

        /// <summary>ユーザーキャラ情報リスト</summary>
        public UserCharacterInfo[] user_character_infos;

        /// <summary>フレンドの数</summary>
        public int friend_num;

        public EventItemTokkouInfo event_item_tokkou_info;
        public EventItemTokkouInfo event_battle_point_tokkou_info;

		/// <summary>
		/// ステージはマルチプレイの対戦相手から得られるか。
		/// </summary>
		internal bool IsMultiPlayReward
		{
			// Null is checked before IsEmpty, so a missing array and an empty array both yield
			// false. Only an array with at least one entry yields true.
			get
			{
				//応答から組み立てるとき、リソースが足りないとnullになるとき、空の配列で来たとき、の三通りに対応。
				return multi_play_reward_infos != null && ! multi_play_reward_infos.IsEmpty();
			}
		}
	}
}
