/*
 * Serializable special skill record, built by field mapping or from a CSV row. It points to up to
 * two attacks in the cached static data: a contact attack and a release (shot) attack. Attribute
 * and damage type are taken from those attacks in a fixed order. Icon and sprite names are built
 * from the resolved values, so they can change when the cached data or the active battle player
 * changes.
 */
using System;
using System.Linq;
using App.Api.EnumModel;
using App.Data.Cache;
using App.Define.Battle;
using App.Util;

namespace App.Api.DomainModel
{
    [Serializable]
	public sealed class SpecialSkillInfo
	{
		public SpecialSkillInfo ()
		{
		}
        /// <summary>
        /// Column order is key, name, wait turn, behavior key, contact attack key, contact attack
        /// count, release attack key, release attack count, description; the row needs at least
        /// nine columns.
        /// </summary>
        public SpecialSkillInfo(string[] csv)
        {
            key = csv[0];
            name = csv[1];
            wait_turn = DomainModelUtils.CastToInt(csv[2]);
            behavior_key = csv[3];
            special_skill_contact_key = csv[4];
			attack_count_contact = DomainModelUtils.CastToInt(csv[5]);
            special_skill_release_key = csv[6];
			attack_count_release = DomainModelUtils.CastToInt(csv[7]);
            description = csv[8];
        }

        public string key;
        public string name;
        public int wait_turn;
        public string behavior_key;
		public string special_skill_contact_key;
		public int attack_count_contact;
		public string special_skill_release_key;
		public int attack_count_release;
        public string description;

        public BehaviourType BehaviourType
        {
            get { return (BehaviourType)Enum.Parse(typeof(BehaviourType), behavior_key); }
        }

		public AttackInfo SpecialSkillContact
        {
			// Scans the cached attack list on every access and yields null when no attack has this
			// key.
			get { return MonsumCache.StaticData.attack_infos.FirstOrDefault(x => x.key == special_skill_contact_key); }
        }

        public AttackInfo SpecialSkillShot
        {
            get { return MonsumCache.StaticData.attack_infos.FirstOrDefault(x => x.key == special_skill_release_key); }
        }

        public bool HasSpecialSkillShot
        {
            get { return ! string.IsNullOrEmpty(special_skill_release_key); }
        }

        public bool HasSpecialSkillContact
        {
            get { return ! string.IsNullOrEmpty(special_skill_contact_key); }
        }

		/// <summary>
		/// The contact attack is checked first, then the shot attack, and an attack whose attribute
		/// is unit is passed over. If neither gives a concrete attribute, the result is none.
		/// </summary>
		public AttributeType GetAttribute
		{
			get
			{
                if (HasSpecialSkillContact && SpecialSkillContact.AttributeType != AttributeType.unit)
                {
                    return SpecialSkillContact.AttributeType;
				}
                else if (HasSpecialSkillShot && SpecialSkillShot.AttributeType != AttributeType.unit)
				{
                    return SpecialSkillShot.AttributeType;
				}
				else
				{
					return AttributeType.none;
				}
			}
		}

		public string IconName
		{
            get { return BattleConstants.SP_ICON + behavior_key; }
		}
		public string AttributeCircleIconName
		{
            // The enum value's name is appended to the prefix, so renaming AttributeType members
            // changes the icon names it looks up.
            get { return BattleConstants.BS_ATTRIBUTE + GetAttribute; }
		}

		public DamageType GetDamageType
		{
			get
			{
				// Ally recovery and powerup skills are always treated as magical, whatever their
				// attacks say.
				if (BehaviourType == BehaviourType.ally_recovery || BehaviourType == BehaviourType.powerup)
				{
					return DamageType.magical;
				}
				else if (HasSpecialSkillContact)
				{
                    if (SpecialSkillContact.DamageType != DamageType.unit)
                    {
                        return SpecialSkillContact.DamageType;
                    }
                    else
                    {
                        // A unit damage type defers to the damage type of the player unit
                        // currently active in battle.
                        return MasterController.Instance.unitsController.GetActivePlayer().battleUnitInfo.damageType;
                    }
				}
                else
                {
                    // With no contact key, the shot attack decides the damage type.
                    if (SpecialSkillShot.DamageType != DamageType.unit)
                    {
                        return SpecialSkillShot.DamageType;
                    }
                    else
                    {
                        return MasterController.Instance.unitsController.GetActivePlayer().battleUnitInfo.damageType;
                    }
				}
			}
		}

		public string DamageTypeIconName
		{
            get { return BattleConstants.BS_DAMAGE + GetDamageType; }
		}

		public string AttackTypeSpriteName
		{
			// Builds names such as status_damage_type_magical from the resolved damage type's enum
			// name.
			get { return string.Format("status_damage_type_{0}", GetDamageType.ToString()); }
		}
	}
}
