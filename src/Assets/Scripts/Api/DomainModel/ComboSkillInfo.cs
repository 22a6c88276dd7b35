/*
 * Describes one combo skill row and resolves its attack, lock-on type and combo type on each read,
 * building icon and sprite names from them. The CSV constructor reads columns 0 to 7 and leaves
 * description unset.
 */
using App.Util;
using App.Api.EnumModel;
using System;
using System.Linq;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;

namespace App.Api.DomainModel
{
	[Serializable]
	public sealed class ComboSkillInfo
	{
		public string key;
		public string name;
		public string attack_key;
		public int attack_count;
		public string lock_on_key;
		public string combo_skill_key;
		public float time_next_attack;
		public int attack_count_per_time;
		public string description;
	
		public ComboSkillInfo ()
		{
		}
	
		public ComboSkillInfo (string[] csv)
		{
			this.key = csv [0];
			this.name = csv [1];
			this.attack_key = csv [2];
			this.attack_count = DomainModelUtils.CastToInt (csv [3]);
			this.lock_on_key = csv [4];
			this.combo_skill_key = csv [5];
			this.time_next_attack = DomainModelUtils.CastToFloat (csv [6]);
			this.attack_count_per_time = DomainModelUtils.CastToInt (csv [7]);
		}
	
		public AttackInfo AttackInfo {
			get { 
				return MonsumCache.StaticData.attack_infos.FirstOrDefault (x => x.key == this.attack_key);
			}
		}
	
		public LockOnType LockOnType {
			get { 
				return (LockOnType)Enum.Parse (typeof(LockOnType), this.lock_on_key);
			}	
		}

		public ComboSkillType ComboSkillType {
			get { 
				return (ComboSkillType) Enum.Parse (typeof(ComboSkillType), this.combo_skill_key);
			}
		}

		/// <summary>
		/// Returns the attack's attribute, except that unit is reported as the member named none.
		/// Throws NullReferenceException when attack_key has no matching AttackInfo.
		/// </summary>
		public AttributeType GetAttribute {
			get {
				if (this.AttackInfo.AttributeType == AttributeType.unit)
					return (AttributeType)Enum.Parse (typeof(AttributeType), "none");
				return this.AttackInfo.AttributeType;
			}
		}

		public string IconName {
			get{
				// Concatenates the BattleConstants prefix and the raw key, with no check that the
				// key is set.
				return BattleConstants.COMBO_ICON + this.combo_skill_key;
			}
		}

		public string  AttributeCircleIconName{
			get{
				return BattleConstants.BS_ATTRIBUTE + GetAttribute.ToString ();
			}
		}

		public string  DamageTypeIconName{
			get{
				// Uses the raw damage_key string rather than a parsed DamageType, so the value is
				// not validated here.
				return BattleConstants.BS_DAMAGE + this.AttackInfo.damage_key;
			}
		}

		/// <summary>
		/// 攻撃タイプ
		/// </summary>
		public string AttackTypeSpriteName
		{
			get
			{
				return string.Format("status_damage_type_{0}", this.AttackInfo.damage_key);
			}
		}
	}
}
