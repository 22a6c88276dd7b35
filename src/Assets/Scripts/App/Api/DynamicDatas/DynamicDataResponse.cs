/*
 * Holds the per-user data returned by the server, namely decks, header, item amounts, characters
 * and limits. It also holds a client-only LastCacheTime, stamped at construction and on every
 * stamina update. Each mutator copies an array to a list, edits it and writes a new array back, so
 * callers that kept the old array do not see added or replaced entries.
 */
using System;
using System.Linq;
using App.Api.Base;
using App.Api.DomainModel;
using App.Util;

namespace App.Api.DynamicDatas
{
    /// <summary>
    /// DynamicDataを取得するためのAPIレスポンス
    /// </summary>
    public sealed class DynamicDataResponse : ResponseBase
    {
        public DeckInfo[] deck_infos;
        public string[] drop_equipment_keys;
        public HeaderInfo header_info;
        public ItemAmountInfo[] item_amount_infos;

        public int max_character;
        public int max_friend;
        public int max_expand_friend_box;

        public UserCharacterInfo[] user_character_infos;

        public DynamicDataResponse()
        {
            this.LastCacheTime = DateTime.Now;
        }

        // クライアント側の補助情報（ローカルキャッシュの期限切れ判定のための時間）
        public DateTime LastCacheTime { get; set; }

        /// <summary>
        /// アイテム数の増減を行う
        /// </summary>
        /// <param name="itemKey">対象アイテムKey</param>
        /// <param name="incrAmount">アイテムの増加量 (減少させる場合は負数指定)</param>
        public void IncrementItemAmount(string itemKey, int incrAmount)
        {
            // ToList throws ArgumentNullException if item_amount_infos is null.
            var itemAmounts = item_amount_infos.ToList();
            int index = itemAmounts.IndexWhere(x => x.item_key == itemKey);
            // A found key adds to its amount. A missing key gets a new entry whose amount is
            // incrAmount itself, so a missing key with -3 produces an entry of -3.
            if (0 <= index)
            {
                itemAmounts[index].amount += incrAmount;
            }
            else
            {
                itemAmounts.Add(new ItemAmountInfo() { item_key = itemKey, amount = incrAmount });
            }
            item_amount_infos = itemAmounts.ToArray();
        }

        /// <summary>
        /// ユーザーキャラクターを更新する
        /// </summary>
        public void UpdateUserCharacterInfo(UserCharacterInfo newUserCharacterInfo)
        {
            var userCharacterInfos = user_character_infos.ToList();
            // The index is looked up in the original array and written into the list copy; ToList
            // keeps the order, so the positions match.
            int index = user_character_infos.IndexWhere(x => x.id == newUserCharacterInfo.id);
            userCharacterInfos[index] = newUserCharacterInfo;
            user_character_infos = userCharacterInfos.ToArray();
        }

        public void UpdateUserCharacterInfos(UserCharacterInfo[] newUserCharacterInfos)
        {
            // Applied in order, so if the same id appears twice, the later entry wins.
            newUserCharacterInfos.ForEach(x => UpdateUserCharacterInfo(x));
        }

        public void UpdateStaminaCache(int currentStamina, long recoveryTimeLeftStamina)
        {
            header_info.current_stamina = currentStamina;
            header_info.recovery_time_left_stamina = recoveryTimeLeftStamina;
            // The time-left value is relative to when it was stored, so LastCacheTime is reset
            // alongside it.
            LastCacheTime = DateTime.Now;  
        }

        public void UpdateStaminaCache()
        {
            // Stores the current values again; the only effect is to reset LastCacheTime to now.
            UpdateStaminaCache(header_info.current_stamina, header_info.recovery_time_left_stamina);
        }
    }
}
