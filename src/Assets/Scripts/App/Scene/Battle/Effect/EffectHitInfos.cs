/*
 * Throttles hit effects and picks which one to show. EffectHitInfos keeps one EffectHitInfo per
 * pair of hit effect and target name, with the time that pair last played. PlayHitEffect allows a
 * repeat only after BattleConstants.GAP_TIME_EFFECT seconds, and Clear forgets all pairs.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using App.Define;
using App.Define.Battle;
using App.Scene.Battle.Unit;
using App.Api.EnumModel;

namespace App.Scene.Battle.Effect
{
    /// <summary>
    /// Effect hit infos.
    /// </summary>
    public class EffectHitInfos
    {
        private List<EffectHitInfo> effectHitInfos;

        public EffectHitInfos()
        {
            effectHitInfos = new List<EffectHitInfo>();
        }

        public void Clear()
        {
            effectHitInfos.Clear();
        }
        
        public bool PlayHitEffect(string hitEffect, string targetName)
        {
            // A null or empty effect name never plays and is not recorded.
            if (string.IsNullOrEmpty(hitEffect))
            {
                return false;
            }
            // This is a linear search, and the list only grows until Clear.
            EffectHitInfo effectHitInfo = effectHitInfos.FirstOrDefault(x => x.hitEffect == hitEffect && x.targetName == targetName);
            if (effectHitInfo == null)
            {
                // The first hit for a pair always plays and starts its timer.
                effectHitInfos.Add(new EffectHitInfo(hitEffect, targetName));
                return true;
            }
            else
            {
                // Needs strictly more than the gap since the last accepted play. Rejected calls
                // leave the time unchanged, so steady hits still play once per gap instead of
                // being held off indefinitely.
                if (Time.time - effectHitInfo.timeHitEffect > BattleConstants.GAP_TIME_EFFECT) 
                {
                    effectHitInfo.UpdateTime();
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Sets up show hit effect.
        /// </summary>
        /// <returns>The up show hit effect.</returns>
        /// <param name="battleUnitInfo">Battle unit info.</param>
        public string SetUpShowHitEffect(bool overkillDamage, BattlePlayerInfo battleUnitInfo)
        {
            bool showEffectHit = true;
            // Checked in priority order, and the first match wins: overkill, then a selected
            // wall_bound or enemy_bound contact skill, then back hit, then attribute weakness, and
            // otherwise the default player hit.
            if (overkillDamage)
            {
                showEffectHit = false;
                return "overkill_hit";
            }

            if (battleUnitInfo.HasContactSpecialSkill())
            {
                if (battleUnitInfo.specialSkillChecker.SpecialSkillInfo.BehaviourType == BehaviourType.wall_bound ||
                    battleUnitInfo.specialSkillChecker.SpecialSkillInfo.BehaviourType == BehaviourType.enemy_bound)
                {
                    if (battleUnitInfo.specialSkillChecker.SpecialSkillSelected)
                    {
                        showEffectHit = false;
                        return "bound_hit";
                    }
                }
            }
            if (battleUnitInfo.IsBackHit)
            {
                showEffectHit = false;
                return "weakness_hit";
            }
            if (battleUnitInfo.IsWeakness)
            {
                showEffectHit = false;
                return "hit_attribute_weakness";
            }
            if (showEffectHit)
            {
                return "default_player_hit";
            }
            return string.Empty;
        }
    }

    public class EffectHitInfo
    {
        public string hitEffect;
        public string targetName;
        public float timeHitEffect;

        /// <summary>
        /// Stamps Time.time at creation, so the first play counts toward the gap.
        /// </summary>
        public EffectHitInfo(string hitEffect, string targetName)
        {
            this.hitEffect= hitEffect;
            this.targetName = targetName;
            this.UpdateTime();
        }

        public void UpdateTime()
        {
            this.timeHitEffect = Time.time;
        }
    }
}
