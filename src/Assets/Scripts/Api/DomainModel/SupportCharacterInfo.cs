/*
 * Serializable support character whose limits come from the cached static character entry matched
 * by character_key. Level and potential caps, the special skill wait, skill use counts and
 * locomotion all combine stored values with that entry.
 */
using System;
using System.Linq;
using App.Data.Cache;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class SupportCharacterInfo
    {
        public string character_key;
        public int level;
        public int exp;
        public int hit_point;
        public int physical_attack;
        public int magic_attack;
        public int physical_defense;
        public int magic_defense;
        public int locomotion;
        public int potential_level;
        public int battle_skill_count_up;
        public int special_skill_turn_down;

        public SupportCharacterInfo()
        {
        }

        public CharacterInfo CharacterInfo
        {
            // Linear search of the cached character list on each access; null when the key is
            // unknown.
            get { return MonsumCache.StaticData.character_infos.FirstOrDefault(x => x.key == character_key); }
        }

        public bool IsMaxLevel
        {
            get
            {
                var officialRarityInfo = CharacterInfo.OfficialRarityInfo;
                return officialRarityInfo.level_max <= level;
            }
        }

        public bool IsMaxPotential
        {
            // Max potential means potential_level has reached the number of potential entries
            // defined for the character's role.
            get { return CharacterInfo.JobInfo.RoleInfo.PotentialInfos.Count() <= potential_level; }
        }

        public bool IsPerfection
        {
            get { return IsMaxLevel && IsMaxPotential; }
        }

        public int GetSpecialSkillWaitTurn
        {
            // Base wait turns minus the reduction, e.g. wait_turn 5 with special_skill_turn_down 2
            // gives 3.
            get { return CharacterInfo.SpecialSkillInfo.wait_turn - special_skill_turn_down; }
        }

        public int GetBattleSkillUseTimes(string key)
        {
            // First throws when the character has no battle skill with this key; the count-up
            // bonus is added to that skill's use_times.
            var skillInfo = CharacterInfo.BattleSkillInfos.First(x => x.key == key);
            return skillInfo.use_times + battle_skill_count_up;
        }

        public int Locomotion
        {
            // A stored locomotion of 0 falls back to the character entry's locomotion, and stays 0
            // if no entry is found.
            get { return locomotion == 0 && CharacterInfo != null ? CharacterInfo.locomotion : locomotion; }
        }
    }
}
