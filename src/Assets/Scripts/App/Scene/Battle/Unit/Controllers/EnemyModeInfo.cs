/*
 * Tracks an enemy's regular modes and break modes, each a ModeStates built from static mode data
 * matched by key. Damage adds points to these states through CalculatePoint. ChangeModes then
 * switches on states whose IsOverPoint is set, first resetting whatever is active and spawning an
 * effect at the head for breaks. While a break is active, only breaks gain points or may switch.
 * The active states drive stat scaling, turn countdown and limit-over clearing, and ActiveModes is
 * rebuilt on every read so these queries follow the states' current OnMode flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Manager;
using App.Scene.Battle.Combat;
using UnityEngine;

namespace App.Scene.Battle.Unit
{
    [Serializable]
    public class EnemyModeInfo
    {
        #region Member

        /// <summary>
        /// Built from enemyDynamicInfo.mode_keys; isMode tests a state's membership in this list,
        /// not a flag on the state.
        /// </summary>
        public List<ModeStates> modes;
        /// <summary>
        /// Built from break_keys; isBreak tests membership here, and MainBreak reads the first
        /// entry.
        /// </summary>
        public List<ModeStates> breaks;

        #endregion

        #region Mathod

        public EnemyModeInfo(UnitEnemy unitenemy)
        {
            var mode_datas = MonsumCache.StaticData.mode_info;

            var keys = unitenemy.enemyDynamicInfo.mode_keys;
            var break_keys = unitenemy.enemyDynamicInfo.break_keys;

            // Each key is looked up in the static mode_info table. A null key list yields an empty
            // list rather than null, so the queries below can enumerate without checks.
            modes = keys != null ? keys.Select(x => new ModeStates(mode_datas.FirstOrDefault(y => y.key == x))).ToList() : new List<ModeStates>();
            breaks = break_keys != null ? break_keys.Select(x => new ModeStates(mode_datas.FirstOrDefault(y=>y.key == x))).ToList() : new List<ModeStates>();
        }

        public bool HasActiveMode => modes.Any(x => x.OnMode) || breaks.Any(x => x.OnMode);

        /// <summary>
        /// Builds a new list on each read, with active regular modes first and then active breaks.
        /// </summary>
        public List<ModeStates> ActiveModes
        {
            get
            {
                var _activeModes = modes.Where(x => x.OnMode).ToList();
                _activeModes.AddRange(breaks.Where(x => x.OnMode));
                return _activeModes;
            }
        }

        public bool IsActiveMode => ActiveModes.Any(x => isMode(x));

        public bool IsActiveBreak => ActiveModes.Any(x => isBreak(x));

        public bool IsChangeStatModeActive => ActiveModes.Any(x => x.ModeInfo.IsChangeStatMode);

        public bool HasMutableMode => modes.Any(x => isMutableMode(x)) || breaks.Any(x => isMutableMode(x));

        public bool HasLimitOverActiveMode => ActiveModes.Any(x => x.IsLimitOver);

        public bool HasBreak => breaks.Count() > 0;

        public bool HasMode => modes.Count() > 0;

        /// <summary>
        /// Requires at least one break, because First throws on an empty list.
        /// </summary>
        public ModeStates MainBreak => breaks.First();

        public void CalculatePoint(DamageType damage_type, List<AttributeType> attributeTypes)
        {
            attributeTypes.ForEach(x =>
            {
                calculatePoint(damage_type, x);
            });
        }

        public void ChangeModes(UnitEnemy enemy)
        {
            modes.Where(x => isMutableMode(x)).ForEach(x =>
            {
                changeMode(enemy, x);
            });
            breaks.Where(x => isMutableMode(x)).ForEach(x =>
            {
                changeMode(enemy, x);
            });
        }

        /// <summary>
        /// Starts from a copy of baseStats made through ResetData, so with no stat-changing mode
        /// active the result equals the base values.
        /// </summary>
        public Stats CalculateStats(Stats baseStats)
        {
            var stats = new Stats();
            stats.ResetData(baseStats);
            if(IsChangeStatModeActive)
            {
                ActiveModes.Where(x => x.ModeInfo.IsChangeStatMode).ForEach(x =>
                {
                    stats = CalculateStat(x.ModeInfo, baseStats);
                });
            }
            return stats;
        }

        public void DecreaseTurnCount()
        {
            ActiveModes.ForEach(x =>
            {
                x.DecreaseTurnCount();
            });
        }

        public void ClearLimitOverActiveMode()
        {
            ActiveModes.Where(x => x.IsLimitOver).ForEach(x =>
            {
                x.reset();
            });
        }

        /// <summary>
        /// Scales the four attack and defense stats of the Stats passed in by the mode's factors,
        /// rounds them to the nearest integer and returns that same object. For example,
        /// physical_attack 101 with new_physical_attack 1.25 gives 126.25, which is stored as 126.
        /// </summary>
        Stats CalculateStat(ModeInfo modeInfo,Stats baseStats)
        {
            baseStats.physical_attack = Mathf.RoundToInt(baseStats.physical_attack * modeInfo.new_physical_attack);
            baseStats.physical_defense = Mathf.RoundToInt(baseStats.physical_defense * modeInfo.new_physical_defense);
            baseStats.magic_attack = Mathf.RoundToInt(baseStats.magic_attack * modeInfo.new_magical_attack);
            baseStats.magic_defense = Mathf.RoundToInt(baseStats.magic_defense * modeInfo.new_magical_defense);
            return baseStats;
        }

        /// <summary>
        /// With no active mode every state gains points. With an active break only breaks gain
        /// points. With only a regular mode active, nothing accumulates.
        /// </summary>
        void calculatePoint(DamageType damage_type,AttributeType attribute_type = AttributeType.none)
        {
            if (HasActiveMode == false)
            {
                modes.ForEach(x => x.CalculatePoint(damage_type, attribute_type));
                breaks.ForEach(x => x.CalculatePoint(damage_type, attribute_type));
            }
            else if(ActiveModes.Any(x=>isBreak(x)))
            {
                breaks.ForEach(x => x.CalculatePoint(damage_type, attribute_type));
            }
        }

        void changeMode(UnitEnemy enemy, ModeStates modeStates)
        {
            // An already active state is left untouched, so repeated ChangeModes calls neither
            // spawn the break effect again nor call setMode again.
            if(ActiveModes.Contains(modeStates))
            {
                return;
            }

            if (HasActiveMode == true)
            {
                // Calls reset on every active state before the new state is set.
                ActiveModes.ForEach(x => x.reset());
            }

            if (isBreak(modeStates))
            {
                var tran = GetHeadTransform(enemy);
                // Puts the break effect 0.8 units above the head transform, passing the head as
                // the parent and the enemy's x local scale to Spawn.
                var position = new Vector3(tran.position.x, tran.position.y + 0.8f, tran.position.z);
                var break_down = EffectManager.Instance.Spawn("break_down", position, tran, enemy.transform.localScale.x, AttributeType.none, "pool_effects");
                modeStates.setEffect(break_down);
            }

            modeStates.setMode();
        }

        Transform GetHeadTransform(UnitEnemy enemy)
        {
            // Prefers the "c1_head_1" child, found recursively; enemies without it fall back to
            // the top effect anchor.
            var bip001 = ALBELORUnityEx.GetChildTransformRecursive(enemy.gameObject, "c1_head_1", true);
            if(bip001 == null)
            {
                return enemy.graphicController.unitEffects.top;
            }
            return bip001;
        }

        /// <summary>
        /// A state must be over its point threshold. It may then switch when nothing is active,
        /// when no break is active, or when it is itself a break, so an active break can only give
        /// way to another break.
        /// </summary>
        bool isMutableMode(ModeStates modeStats)
        {
            if (modeStats.IsOverPoint == false)
            {
                return false;
            }
            return HasActiveMode == false || IsActiveBreak == false || isBreak(modeStats);
        }

        bool isMode(ModeStates modeStats)
        {
            return modes.Contains(modeStats);
        }

        bool isBreak(ModeStates modeStats)
        {
            return breaks.Contains(modeStats);
        }

        #endregion
    }
}
