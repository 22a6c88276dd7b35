/*
 * Totals the gold, silver and bronze material medals of a set of user characters and credits those
 * totals to the cached item amounts. Calculation only sums; UpdateItemAmountInfo calls it and
 * passes each total to IncrementItemAmount with the matching medal item key from GameConfig.Cache.
 */
using System.Linq;
using UnityEngine;
using App.Api.DomainModel;
using App.Api.DynamicDatas;
using App.Data.Cache;

namespace App.Api.Fireball
{
    public sealed class MedalSaleAllocation
    {
        public int bronze { get; set; }

        public int silver { get; set; }

        public int gold { get; set; }

        public static MedalSaleAllocation Calculation(UserCharacterInfo[] userCharacterInfos)
        {
            var calculation = new MedalSaleAllocation();
            // Each total is a LINQ Sum over the array, so an empty array gives 0 and a null one
            // throws. For example, gold counts of 1 and 2 give 3.
            calculation.gold = userCharacterInfos.Sum(x => x.CharacterInfo.material_medal_gold);
            calculation.silver = userCharacterInfos.Sum(x => x.CharacterInfo.material_medal_silver);
            calculation.bronze = userCharacterInfos.Sum(x => x.CharacterInfo.material_medal_bronze);
            return calculation;
        }

        public static void UpdateItemAmountInfo(UserCharacterInfo[] userCharacterInfos)
        {
            var calculation = Calculation(userCharacterInfos);

            DynamicDataResponse dynamicData = MonsumCache.DynamicData;
            dynamicData.IncrementItemAmount(GameConfig.Cache.medal_gold_item_key, calculation.gold);
            dynamicData.IncrementItemAmount(GameConfig.Cache.medal_silver_item_key, calculation.silver);
            dynamicData.IncrementItemAmount(GameConfig.Cache.medal_bronze_item_key, calculation.bronze);
        }
    }
}
