/*
 * Holds one multiplayer participant's reward data and picks out the first drop item of each
 * multiplayer reward type. Either lookup returns null when no item has that type, and a null item
 * array makes both throw ArgumentNullException.
 */
using System;
using System.Linq;
using App.Data.Cache;
using App.Api.EnumModel;

namespace App.Api.DomainModel
{
    /// <summary>
    /// マルチプレイ報酬情報
    /// </summary>
    [Serializable]
    public sealed class MultiPlayRewardInfo
    {
        public int player_num;
        public string user_name;
        public SupportCharacterInfo support_character;
        public DropRewardItemInfo[] multi_play_reward_item_infos;

        /// <summary>
        /// マルチプレイフレンド報酬
        /// </summary>
        internal DropRewardItemInfo FriendRewardItemInfo
        {
            get { return multi_play_reward_item_infos.FirstOrDefault(x => x.DropRewardType == DropRewardType.multi_play_friend); }
        }

        /// <summary>
        /// マルチプレイ報酬
        /// </summary>
        internal DropRewardItemInfo MultiPlayRewardItemInfo
        {
            get { return multi_play_reward_item_infos.FirstOrDefault(x => x.DropRewardType == DropRewardType.multi_play); }
        }
    }
}
