/*
 * Tracks one unit's hate. A persistent Hate total feeds the shared
 * MasterController.currentMaxHate, which is used to turn hate into a percentage for the UI. A
 * per-period tally counts events per HateTypes, each weighted by the HateInfo value set in the
 * constructor, and adds damage hate scaled by a multiplier to give CalculatedHate. Reset clears
 * only that tally, not Hate. HateTurnReduction shrinks Hate by a fraction, and UpdateHateUI pushes
 * every player's percentage and highest-hate flag to the battle UI.
 */
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Common;
using App.Define;
using App.Scene.Battle.Unit;
using App.Scene.Battle.UI;
using UnityEngine;

namespace App.Scene.Battle.Combat
{
    public class HateChecker
    {
        private int _hate;

        public HateChecker(HateInfo hateInfo)
        {
            DamageMultpier = hateInfo.damage_multiplier;
            // Only the eight types registered here are valid keys; IncrementHateCount with any
            // other HateTypes throws KeyNotFoundException.
            this.HateDataList.Add(HateTypes.Collision, new HateData()
            {
                Hate = hateInfo.collision
            });
            this.HateDataList.Add(HateTypes.HitEnemy, new HateData()
            {
                Hate = hateInfo.hit_enemy
            });
            this.HateDataList.Add(HateTypes.Hp, new HateData()
            {
                Hate = hateInfo.hp_recovery
            });
            this.HateDataList.Add(HateTypes.ClearState, new HateData()
            {
                Hate = hateInfo.clear_state
            });
            this.HateDataList.Add(HateTypes.Buff, new HateData()
            {
                Hate = hateInfo.buff
            });
            this.HateDataList.Add(HateTypes.Debuff, new HateData()
            {
                Hate = hateInfo.debuff
            });
            this.HateDataList.Add(HateTypes.ClearBuff, new HateData()
            {
                Hate = hateInfo.clear_buff
            });
            this.HateDataList.Add(HateTypes.BreakAbility, new HateData()
            {
                Hate = hateInfo.break_ability
            });
            this.Reduction = hateInfo.reduction;
            // _hate is already 0, so this adds nothing to currentMaxHate.
            this.Hate = 0;
        }

        private Dictionary<HateTypes, HateData> HateDataList = new Dictionary<HateTypes, HateData>();

        public float Reduction { get; set; }

        public int DamageHate { get; set; }

        public float DamageMultpier { get; set; }

        public float HatePercentage
        {
            get
            {
                // Rounds to one decimal place. For example, Hate 37 out of 120 gives 308.33…,
                // rounded to 308, which is 30.8. Negative results are clamped to 0.
                var percentage =  Mathf.RoundToInt((float)this.Hate / (float)Singleton<MasterController>.Instance.currentMaxHate * 1000) / 10f;
                return percentage < 0f ? 0f : percentage;
            }
        }

        public int Hate
        {
            get { return this._hate; }
            set
            {
                // Adds only the change to the shared total, so currentMaxHate tracks the sum of
                // changes made through every checker's setter.
                Singleton<MasterController>.Instance.currentMaxHate += (value - this._hate);
                this._hate = value;
            }
        }


        public void Reset()
        {
            this.DamageHate = 0;
            // Clears event counts and damage hate; Hate itself is kept.
            this.HateDataList.Values.ForEach(x => { x.Reset(); });
        }

        public int CalculatedHate
        {
            get
            {
                // For example, DamageHate 150 with multiplier 1.2 gives 180, and 3 collisions at 5
                // hate each add 15, for 195.
                return Mathf.RoundToInt(this.DamageHate * this.DamageMultpier) + this.HateDataList.Sum(x => x.Value.CalculatedHate);
            }
        }

        public void UpdateHateUI()
        {
            var _masterController = Singleton<MasterController>.Instance;
            var players = _masterController.unitsController.players;

            var playerHasHateAnchor = players.Any(x => x.battleUnitInfo.activeBattleSkillList.HasHateAnchor());

            players.ForEachWithIndex((x, i) =>
            {
                var playerFrame = _masterController.battleUIController.GetPlayer(i);
                var isHighestHate = false;
                // Units with zero hate are never flagged; if several share the highest nonzero
                // hate, all of them are flagged.
                if ( x.battleUnitInfo.hateChecker.Hate != 0)
                {
                    isHighestHate = players.Max(y=>y.battleUnitInfo.hateChecker.Hate) == x.battleUnitInfo.hateChecker.Hate;
                }
                // In a return battle, the extra false argument is passed to SetPlayerHate;
                // otherwise its default is used.
                if (Singleton<MasterController>.Instance.isReturnBattle)
                {
                    playerFrame.SetPlayerHate(
                        x.battleUnitInfo.hateChecker.HatePercentage,
                        isHighestHate,
                        playerHasHateAnchor, false);
                }
                else
                {
                    playerFrame.SetPlayerHate(
                        x.battleUnitInfo.hateChecker.HatePercentage,
                        isHighestHate,
                        playerHasHateAnchor);
                }
            });
        }

        public void HateTurnReduction()
        {
            // For example, Hate 200 with Reduction 0.15 loses 30, leaving 170. The change also
            // reaches currentMaxHate through the setter.
            this.Hate -= Mathf.RoundToInt(this.Hate * this.Reduction);
        }

        public void IncrementHateCount(HateTypes type)
        {

            this.HateDataList[type].Count++;
        }
    }

    /// <summary>
    /// One event type's tally; its total is Count × Hate, so 3 events at 5 hate give 15. Reset
    /// keeps the per-event weight.
    /// </summary>
    public class HateData
    {
        public int Count { get; set; }
        public int Hate { get; set; }
        public int CalculatedHate
        {
            get
            {
                return Count * Hate;
            }
        }

        public void Reset()
        {
            this.Count = 0;
        }
    }
}
