/*
 * Serves as the reply to both mission reward requests. It carries the collected rewards,
 * cannot_receive_chara_flag, and the updated item amounts and user characters.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Missions
{
    /// <summary>
    /// レスポンス
    /// </summary>
    public sealed class RewardsResponse : ResponseBase
    {
        public ReceiveMissionRewardInfo[] collected_list;

        public bool cannot_receive_chara_flag;

        /// <summary>
        /// アイテム情報リスト
        /// </summary>
        public ItemAmountInfo[] item_amount_infos;

        /// <summary>
        /// ユーザーキャラクター情報リスト
        /// </summary>
        public  UserCharacterInfo[] user_character_infos;
    }
}
