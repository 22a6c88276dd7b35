/*
 * Serializable owned character, filled by field mapping or built from a static CSV row at a given
 * level and potential. Most read-only properties resolve the cached static character entry by
 * character_key and read its job, role, race, rarity and skills. Further properties consult the
 * dynamic cache for deck membership, or write this object back into it. Stats built by the CSV
 * constructor include potential bonuses. Locomotion adds a private potential bonus that only that
 * constructor sets.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Api.StaticData;
using App.Data.Cache;
using App.Util;

namespace App.Api.DomainModel
{
    [Serializable]
    public sealed class UserCharacterInfo
    {
        
        //一日以内
        private const int latestHours = 24;
        
        public UserCharacterInfo()
        {
        }

        /// <summary>
        /// Each stat is computed by DomainModelUtils.CalculateStat from the level and the row's min
        /// and max columns, before potential bonuses are added on top.
        /// </summary>
        public UserCharacterInfo(string[] csv, int level, int potential = 0)
        {
			this.level = level;
            character_key = csv[0];
            
            hit_point = DomainModelUtils.CalculateStat(level, csv[(int)CharacterInfoDataKeys.hit_point_min], csv[(int)CharacterInfoDataKeys.hit_point_max]);
			physical_attack = DomainModelUtils.CalculateStat(level, csv[(int)CharacterInfoDataKeys.physical_attack_min], csv[(int)CharacterInfoDataKeys.physical_attack_max]);
			physical_defense = DomainModelUtils.CalculateStat(level, csv[(int)CharacterInfoDataKeys.physical_defense_min], csv[(int)CharacterInfoDataKeys.physical_defense_max]);
			magic_attack = DomainModelUtils.CalculateStat(level, csv[(int)CharacterInfoDataKeys.magic_attack_min], csv[(int)CharacterInfoDataKeys.magic_attack_max]);
			magic_defense = DomainModelUtils.CalculateStat(level, csv[(int)CharacterInfoDataKeys.magic_defense_min], csv[(int)CharacterInfoDataKeys.magic_defense_max]);

            potential_level = potential;
            // Times runs the lambda with an index x that picks an entry from the role's potential
            // list, and each entry adds its value to one stat or counter.
            potential.Times(x =>
            {
                // RoleInfo resolves through character_key, so character_key must already be set
                // above before this lookup runs.
                var info = PotentialInfoStab.GetByRole(RoleInfo)[x];
                switch (info.PotentialKindType)
                {
                    case PotentialKindTypes.hit_point_up:
                        hit_point += info.value;
                        break;
                    case PotentialKindTypes.physical_attack_up:
                        physical_attack += info.value;
                        break;
                    case PotentialKindTypes.physical_defense_up:
                        physical_defense += info.value;
                        break;
                    case PotentialKindTypes.magic_attack_up:
                        magic_attack += info.value;
                        break;
                    case PotentialKindTypes.magic_defense_up:
                        magic_defense += info.value;
                        break;
                    case PotentialKindTypes.locomotion_up:
                        // Unlike the other cases this assigns, so a later locomotion_up entry
                        // replaces an earlier one rather than adding to it.
                        potential_locomotion = info.value;
                        break;
                    case PotentialKindTypes.battle_skill_count_up:
                        battle_skill_count_up += info.value;
                        break;
                    case PotentialKindTypes.special_skill_turn_down:
                        special_skill_turn_down += info.value;
                        break;
                }
            });
        }

        public string character_key;
        public int id;
        public int level;
        public int exp;
        public int hit_point;
        public int physical_attack;
        public int magic_attack;
        public int physical_defense;
        public int magic_defense;
        public int locomotion;
        public bool lock_flag;
        public int potential_level;
        public int battle_skill_count_up;
        public int special_skill_turn_down;
        public int obtain_exp;
        public long created_times;
        public long updated_times;
        /// <summary>
        /// Set only by the CSV constructor; stays 0 for objects filled by field mapping.
        /// </summary>
        private int potential_locomotion;


        public CharacterInfo CharacterInfo
        {
            get { return MonsumCache.StaticData.character_infos.FirstOrDefault(x => x.key == character_key); }
        }

        public static UserCharacterInfo[] All
        {
            get { return MonsumCache.DynamicData.user_character_infos; }
        }

        public JobInfo JobInfo
        {
            get { return CharacterInfo.JobInfo; }
        }

        public RoleInfo RoleInfo
        {
            get { return CharacterInfo.JobInfo.RoleInfo; }
        }

        public RaceInfo RaceInfo
        {
            get { return CharacterInfo.RaceInfo; }
        }

        public OfficialRarityInfo OfficialRarityInfo
        {
            get { return CharacterInfo.OfficialRarityInfo; }
        }

        public string Name
        {
            get { return CharacterInfo.name; }
        }

        public int Locomotion
        {
            // The potential bonus is added in both branches; stored locomotion 0, character
            // locomotion 3 and bonus 1 give 4.
            get { return locomotion == 0 && CharacterInfo != null ? CharacterInfo.locomotion + potential_locomotion : locomotion + potential_locomotion; }
        }

        public bool IsLatest
        {
            // True when updated_times is later than the Unix time of now minus latestHours, i.e.
            // updated within the last 24 hours.
            get { return updated_times > DateTimeUtil.GetUnixTime(DateTime.Now.AddHours(-latestHours)); }
        }

        public bool IsLocked
        {
            get { return lock_flag; }
        }

        public bool InDeck
        {
            get
            {
                // Scans every deck's id list for this character's id on each access.
                return MonsumCache.DynamicData.deck_infos.Any(x => x.user_character_info_ids.Any(y => y == id));
            }
        }

        public bool IsJobChangeEnoughMaterials {
            get {
                // True if any job change target has a family member for this character and the
                // material entry whose rarity matches that member reports enough materials.
                return JobInfo.JobChangeTargets.Any(x =>
                {
                    var targetEachJob = x.Family(CharacterInfo); //ターゲットターゲットの各ジョブ
                    if (targetEachJob == null)
                    {
                        return false;
                    }
                    // First throws when no material entry matches the family member's rarity.
                    var jobChangeMaterialInfo = x.JobChangeMaterialInfos.First(y => y.official_rarity_key == x.Family(CharacterInfo).official_rarity_key);
                    return jobChangeMaterialInfo.IsEnoughMaterials;
                });
            }
        }

        public bool IsMaxLevel
        {
            // Reached when level is at or above the rarity's level_max.
            get { return MaxLevel <= level; }
        }

        public int MaxLevel
        {
            get
            {
                var officialRarityInfo = OfficialRarityInfo;
                return officialRarityInfo.level_max;
            }
        }

        public bool IsMaxPotential
        {
            get
            {
                var roleInfo = RoleInfo;
                // Max potential when potential_level has reached the count of potential entries
                // for the role.
                return roleInfo.PotentialInfos.Count() <= potential_level;
            }
        }

        public bool IsPerfection
        {
            get { return IsMaxLevel && IsMaxPotential; }
        }

        public PotentialInfo[] PotentialInfos
        {
            get
            {
                return CharacterInfo.PotentialInfos;
            }
        }

        /// <summary>
        /// キャラクター表示順.
        /// </summary>
        /// <value>小さい方が上位に表示されます.</value>
        public int DisplayNumber
        {
            get { return CharacterInfo.display_number; }
        }

		public void UpdateDynamicCache()
		{
			// Replaces the cached entry that has the same id with this instance, so later reads of
			// All see this object.
			var index = MonsumCache.DynamicData.user_character_infos.IndexWhere(x => x.id == id);
			MonsumCache.DynamicData.user_character_infos[index] = this;
		}

		public bool IsPotentialUpCertain(UserCharacterInfo userCharacterInfo)
		{
			// Same family key on both characters.
			return CharacterInfo.family_key == userCharacterInfo.CharacterInfo.family_key;
		}

		public bool IsPotentialUpUncertain(UserCharacterInfo userCharacterInfo)
		{
			// A weaker match than the family check: only the root job keys of the two jobs must
			// agree.
			return JobInfo.root_job_key == userCharacterInfo.JobInfo.root_job_key;
		}

		/// <summary>
		/// キー名から_ジョブを取り除きファミリーキーを作成.
		/// </summary>
		/// <returns>The family key.</returns>
		public string GetFamilyKey()
		{
			// Keeps the text before the first underscore: "abc_def" gives "abc", and a key with no
			// underscore is returned whole.
			return character_key.Split(new []{ '_' })[0];
		}

        public int GetSpecialSkillWaitTurn
        {
			// Base special skill wait turns minus the stored reduction.
			get { return CharacterInfo.SpecialSkillInfo.wait_turn - special_skill_turn_down; }
        }

        public int GetBattleSkillUseTimes(string key)
        {
            // First throws when the character has no battle skill with this key; the stored
            // count-up is added to its use_times.
            var skillInfo = CharacterInfo.BattleSkillInfos.First(x => x.key == key);
            return skillInfo.use_times + battle_skill_count_up;
        }
	}
}
