/*
 * Computes how one battle unit's abilities change combat numbers: outgoing damage, incoming
 * damage, stat bonuses that depend on the player party's make-up, and hate. It also answers
 * yes-or-no checks for single-purpose abilities. The checker is built from one unit and keeps that
 * unit's active ability list. Attack damage gets the killer bonus and then each attack ability in
 * list order. Defense damage gets the attribute percentage and fixed-value adjustments first, then
 * physical or magical invalidation. Both ability steps are skipped when the unit's abilities are
 * sealed. Some steps also push ability names to the battle UI label controller or set IsWeakness
 * on the unit.
 */
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Common;
using App.Data.Cache;
using App.Define;
using App.Define.Battle;
using App.Scene.Battle.Unit;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace App.Scene.Battle.Combat
{
	public sealed class AbilitiesChecker
	{
		private BattleUnitInfo battleUnitInfo;

		/// <summary>
		/// Taken from the unit's activeAbilities at construction; AddAttributeAbility and
		/// DeleteAttributeAbility change this list.
		/// </summary>
		private List<AbilityInfo> abilities;

		public AbilitiesChecker(BattleUnitInfo attacker)
		{
			this.battleUnitInfo = attacker;
			this.abilities = attacker.activeAbilities;
		}

		public float CalculateAttackAbilityDamage(BattleUnitInfo defender, float damage)
		{
			// Keeps the incoming value so the killer bonus is based on it, e.g. damage 100 and
			// bonus_killer 0.5 gives 150 against an Enemy.
			float num = damage;
			if (defender.unitType == UnitType.Enemy)
			{
				damage += num * this.battleUnitInfo.bonus_killer;
			}
			// With no abilities, or with abilities sealed, the result carries only the killer
			// bonus.
			if (this.abilities != null && this.abilities.Count > 0 && !this.battleUnitInfo.activeBattleSkillList.IsAbilitySealed)
			{
				damage = this.ApplyAttackAbilities(damage, defender);
			}
			return damage;
		}

		public float CalculateDefenseAbilityDamage(BattleUnitInfo attacker, AttributeType attributeType, float damage)
		{
			// Null or empty abilities, or sealed abilities, return the damage unchanged.
			if (this.abilities != null && this.abilities.Count > 0 && !this.battleUnitInfo.activeBattleSkillList.IsAbilitySealed)
			{
				damage = this.ApplyDefenseAbilities(attacker, damage, attributeType);
			}
			return damage;
		}

		/// <summary>
		/// Returns only the bonus to add, summed over the abilities flagged IsTriggerStatusUp, not
		/// the base plus bonus.
		/// </summary>
		public Stats CalcurateStatus(Stats base_stats)
		{
			Stats add_stats = new Stats();

			abilities.Where(x => x.IsTriggerStatusUp).ForEach(x =>
			{
				add_stats += CalcurateStatus(base_stats, x);
			});

			return add_stats;
		}

		private Stats CalcurateStatus(Stats base_stats, AbilityInfo ability)
		{
			Stats add_stats = new Stats();
			// For gender and race triggers the percentage is multiplied by the number of matching
			// players, e.g. 0.1 with three matching players gives 0.3; with none it becomes 0.
			// Other trigger types keep the percentage as it is.
			float percentage = ability.percentage;
			List<UnitPlayer> players = Singleton<MasterController>.Instance.unitsController.players;
			switch (ability.AbilityTriggerType)
			{
				case AbilityTriggerType.gender:
					percentage *= (float)players.Count((UnitPlayer x) => x.characterInfo.GenderType == ability.GenderType);
					break;
				case AbilityTriggerType.race:
					percentage *= (float)players.Count((UnitPlayer x) => x.characterInfo.RaceInfo.RaceType == ability.RaceInfo.RaceType);
					break;
			}

			// Each ability raises at most one stat. With base hit_point 1000 and percentage 0.3,
			// hit_point becomes 300 after rounding; the other stats stay as the new Stats holds
			// them.
			switch (ability.SubAbilityGroupType)
			{
				case SubAbilityGroupType.trigger_hp_up:
					add_stats.hit_point = Mathf.RoundToInt((float)(base_stats.hit_point) * percentage);
					break;
				case SubAbilityGroupType.trigger_magical_attack_up:
					add_stats.magic_attack = Mathf.RoundToInt((float)(base_stats.magic_attack) * percentage);
					break;
				case SubAbilityGroupType.trigger_magical_defense_up:
					add_stats.magic_defense = Mathf.RoundToInt((float)(base_stats.magic_defense) * percentage);
					break;
				case SubAbilityGroupType.trigger_physical_attack_up:
					add_stats.physical_attack = Mathf.RoundToInt((float)(base_stats.physical_attack) * percentage);
					break;
				case SubAbilityGroupType.trigger_physical_defense_up:
					add_stats.physical_defense = Mathf.RoundToInt((float)(base_stats.physical_defense) * percentage);
					break;
			}

			return add_stats;
		}

		public List<AttributeType> AttackAbilityAttributeTypeList()
		{
			var attributes = new AttributeType[]
			{
				AttributeType.fire,
				AttributeType.water,
				AttributeType.tree,
				AttributeType.thunder,
				AttributeType.light,
				AttributeType.darkness,
			};

			// Checks the six elements in this fixed order and keeps those that have an
			// attack-group ability.
			List<AttributeType> list = attributes.Where(x => HasAttackAttributeAbility(x)).ToList();
			// Callers never get an empty list; none stands in when no element matched.
			if (list.Count() == 0)
			{
				list.Add(AttributeType.none);
			}
			return list;
		}

		public bool HasAttackAttributeAbility(AttributeType attributeType)
		{
			// Unlike HasAttributeAbility, only abilities in the attack group count here.
			return abilities.Any(x => x.HasAbilityAttribute(attributeType) && x.AbilityGroupType == AbilityGroupType.attack);
		}

		public bool HasAttributeAbility(AttributeType attributeType)
		{
			return abilities.Any(x => x.HasAbilityAttribute(attributeType));
		}

		public bool AddAttributeAbility(AttributeType attributeType)
		{
			// Returns false without changing anything if an ability already covers the attribute.
			// Otherwise it appends the first master-data ability that has it, and First throws if
			// there is none.
			if (abilities.Count > 0 && abilities.Any<AbilityInfo>(x => x.HasAbilityAttribute(attributeType) == true))
			{
				return false;
			}
			else
			{
				AbilityInfo ability = MonsumCache.StaticData.ability_infos.First(x => x.HasAbilityAttribute(attributeType) == true);
				abilities.Add(ability);
				return true;
			}
		}

		public void DeleteAttributeAbility(AttributeType attributeType)
		{
			if (abilities.Count > 0 && abilities.Any<AbilityInfo>(x => x.HasAbilityAttribute(attributeType) == true))
			{
				// Removes only the last matching entry, so one call removes one ability.
				abilities.Remove(abilities.Last(x => x.HasAbilityAttribute(attributeType) == true));
			}
		}

		/// <summary>
		/// 攻撃時ダメージ増加系明細
		/// </summary>
		/// <returns>増加後ダメージ値</returns>
		public float ApplyAttackAbilities(float damage, BattleUnitInfo defender)
		{
			// Abilities apply in list order, and each multiplication compounds on the running
			// damage.
			abilities.ForEach(x =>
			{
				bool isAbilityLabel = false;
				if (x.AbilityGroupType == AbilityGroupType.destroy)
				{
					damage = DestroyAbility(x, damage, defender);
					if (defender.unitType == UnitType.Block)
					{
						isAbilityLabel = true;
					}
				}
				switch (x.SubAbilityGroupType)
				{
					case SubAbilityGroupType.damage_up_hp_high:
						// Scales with remaining team HP, e.g. percentage 1.5 at 800 of 1000 HP
						// gives fit 0.4 and damage times 1.4.
						float fit = (x.percentage - 1) * BattlePlayerInfo.Hit_Points_Team / BattlePlayerInfo.max_hit_points_team;
						damage *= (float)(1 + fit);
						break;
					case SubAbilityGroupType.damage_up_hp_low:
						// The inverse case: with the same 1.5 and 800 of 1000 HP, fit is 0.1. Full
						// HP adds nothing, and zero HP gives the whole percentage.
						double fit2 = (x.percentage - 1) * (1 - ((float)(BattlePlayerInfo.Hit_Points_Team) / (float)(BattlePlayerInfo.max_hit_points_team)));
						damage *= (float)(1 + fit2);
						break;
				}
				// The label appears only when a destroy ability hit a Block and the attacking unit
				// is an Enemy.
				if (isAbilityLabel == true && this.battleUnitInfo.unitType == UnitType.Enemy)
				{
					MasterController.Instance.battleUIController.abilityLabelController.SetRow(x.name);
				}
			});
			return damage;
		}

		/// <summary>
		/// 被攻撃時ダメージ増加系計算
		/// </summary>
		/// <returns>減少後ダメージ値</returns>
		public float ApplyDefenseAbilities(BattleUnitInfo attacker, float damage, AttributeType attributeType)
		{
			// Attribute adjustments run before the per-ability cases, so a fixed-value case below
			// overwrites their result.
			if (attributeType != AttributeType.invalid)
			{
				damage = this.CalculateAttributeDefenseAbilities(damage, attributeType);
			}

			abilities.ForEach(x =>
			{
				bool isAbilityLabel = false;
				switch (x.SubAbilityGroupType)
				{
					case SubAbilityGroupType.invalid_physical_fixed_value:
						if (attacker.IsPhysicalAttack)
						{
							// Replaces damage outright, so any percentage earlier in the list is
							// lost; later percentage abilities still scale this value.
							damage = x.fixed_value;
							isAbilityLabel = true;
						}
						break;

					case SubAbilityGroupType.invalid_physical_percentage:
						if (attacker.IsPhysicalAttack)
						{
							damage *= x.percentage;
							isAbilityLabel = true;
						}
						break;

					case SubAbilityGroupType.invalid_magical_fixed_value:
						if (attacker.IsMagicAttack)
						{
							damage = x.fixed_value;
							isAbilityLabel = true;
						}
						break;

					case SubAbilityGroupType.invalid_magical_percentage:
						if (attacker.IsMagicAttack)
						{
							damage *= x.percentage;
							isAbilityLabel = true;
						}
						break;

					// Paralysis and debuff invalidation have no effect on damage here.
					case SubAbilityGroupType.invalid_paralysis:
						break;
					case SubAbilityGroupType.invalid_debuff:

						break;
				}
				if(isAbilityLabel)
				{
					// A label is shown for each ability that changed the damage.
					this.battleUnitInfo.ShowAbilityLabel(x);
				}
			});
			return damage;
		}

		public int ApplyHate(int hate)
		{
			int _hate = hate;
			for (int i = 0; i < abilities.Count; i++)
			{
				if (abilities[i].AbilityGroupType == AbilityGroupType.hate)
				{
					// Each hate ability scales the original hate, not the running value, so the
					// last one in the list decides the result. For example, 1.5 then 2.0 on 100
					// gives 200.
					_hate = HateAbility(abilities[i], hate);
				}
			}
			return _hate;
		}

		//攻撃無効
		public bool HasInvalidAbility(SubAbilityGroupType abilityGroupType)
		{
			return HasAbility(abilities, abilityGroupType);
		}

		//攻撃対象指定
		public bool HasAttention()
		{
			return HasAbility(abilities, SubAbilityGroupType.attention);
		}

		//離脱封じ
		public bool HasAntiWarp()
		{
			return HasAbility(abilities, SubAbilityGroupType.anti_warp);
		}

		//解錠
		public bool HasUnlock()
		{
			return HasAbility(abilities, SubAbilityGroupType.unlock);
		}

		//解除
		public bool HasClearTrap()
		{
			return HasAbility(abilities, SubAbilityGroupType.clear_trap);
		}

		//魔法障壁無効
		public bool HasAntiMagicBarrier()
		{
			return HasAbility(abilities, SubAbilityGroupType.anti_magical_barrier);
		}

		//障壁無効
		public bool HasAntiBarrier()
		{
			return HasAbility(abilities, SubAbilityGroupType.anti_barrier);
		}

		private float CalculateAttributeDefenseAbilities(float damage, AttributeType attributeType)
		{
			//主にアビリティによるダメージ調整
			damage = this.CalculateAttributePercentageAbility(attributeType) * damage;//割合ダメージ
			damage += this.CalculateAttributeFixedValueAbility(attributeType);//固定値ダメージ
			return damage;
		}

		private float CalculateAttributePercentageAbility(AttributeType attributeType)
		{
			// Builds an enum name from the attribute, e.g. fire gives
			// anti_fire_attribute_percentage. If that member is not defined, the neutral factor 1
			// is used.
			string abilityName = string.Format("anti_{0}_attribute_percentage", attributeType.ToString());//属性割合アビリティ名
			if (!Enum.IsDefined(typeof(SubAbilityGroupType), abilityName))
			{
				//需要なし(属性を問わない割合アビリティは需要ない)
				return 1;
			}
			SubAbilityGroupType subAbilityGroupType = (SubAbilityGroupType)Enum.Parse(typeof(SubAbilityGroupType), abilityName);
			if (HasAbility(abilities, subAbilityGroupType))
			{
				// GetAbilityInfo also labels the ability or marks the unit's IsWeakness as a side
				// effect.
				AbilityInfo ability = GetAbilityInfo(abilities, subAbilityGroupType);
				return ability.percentage;
			}
			return 1;
		}

		private float CalculateAttributeFixedValueAbility(AttributeType attributeType)
		{
			// Same naming scheme as the percentage lookup. An undefined member adds 0.
			string abilityName = string.Format("anti_{0}_attribute_fixed_value", attributeType.ToString());//属性固定値アビリティ名
			if (!Enum.IsDefined(typeof(SubAbilityGroupType), abilityName))
			{
				//需要なし(属性を問わない固定値アビリティは需要ない)
				return 0;
			}
			SubAbilityGroupType subAbilityGroupType = (SubAbilityGroupType)Enum.Parse(typeof(SubAbilityGroupType), abilityName);
			if (HasAbility(abilities, subAbilityGroupType))
			{
				AbilityInfo ability = GetAbilityInfo(abilities, subAbilityGroupType);
				return ability.fixed_value;
			}
			return 0;
		}

		private int HateAbility(AbilityInfo abilityInfo, int hate)
		{
			// The cast truncates toward zero, e.g. 99 times 1.5 gives 148.
			hate = (int)(hate * abilityInfo.percentage);
			return hate;
		}

		private float DestroyAbility(AbilityInfo abilityInfo, float damage, BattleUnitInfo defender)
		{
			// Only Block defenders are affected. damage_up_percentage multiplies, and any other
			// destroy sub-type adds fixed_value.
			if (defender.unitType == UnitType.Block)
			{
				if (abilityInfo.SubAbilityGroupType == SubAbilityGroupType.damage_up_percentage)
				{
					damage = damage * abilityInfo.percentage;
				}
				else
				{
					damage += abilityInfo.fixed_value;
				}
			}
			return damage;
		}

		public bool HasAbility(SubAbilityGroupType subAbilityGroupType)
		{
			// Reads the unit's activeAbilities directly rather than the list kept in the field.
			return this.battleUnitInfo.activeAbilities.Any((AbilityInfo ability) => ability.SubAbilityGroupType == subAbilityGroupType);
		}

		public bool HasAbility(List<AbilityInfo> targetUnit, SubAbilityGroupType subAbilityGroupType)
		{
			return targetUnit.Any((AbilityInfo ability) => ability.SubAbilityGroupType == subAbilityGroupType);
		}

		public bool HasFixedValueDamage(BattleUnitInfo attacker)
		{
			// Magic is checked before physical. An attacker that is neither returns false.
			if (attacker.IsMagicAttack)
			{ 
				return HasAbility(SubAbilityGroupType.invalid_magical_fixed_value);
			}
			else if (attacker.IsPhysicalAttack)
			{
				return HasAbility(SubAbilityGroupType.invalid_physical_fixed_value);
			}
			return false;
		}

		public AbilityInfo GetAbility(SubAbilityGroupType subAbilityGroupType)
		{
			return this.battleUnitInfo.GetActiveAbilityInfo(subAbilityGroupType);
		}

		private bool HasAbility(List<AbilityInfo> targetUnit, string ability_substring)
		{
			// Matches on a substring of the ability's key rather than on the enum value.
			return targetUnit.Any((AbilityInfo x) => x.sub_ability_group_key.Contains(ability_substring));
		}

		private bool HasWeakAttribute(AttributeType[] targetUnit, AttributeType attributeType)
		{
			// A null array means no weak attribute.
			if (targetUnit == null)
				return false;

			return targetUnit.Any((AttributeType x) => x == attributeType);
		}

		public AbilityInfo GetAttackAbilityInfo(SubAbilityGroupType abilityGroupType)
		{
			// Returns the type's default when the list has no ability of that sub-type.
			return abilities.FirstOrDefault(x => x.SubAbilityGroupType == abilityGroupType);
		}

		private AbilityInfo GetAbilityInfo(List<AbilityInfo> targetUnit, SubAbilityGroupType abilityGroupType)
		{
			// First throws if nothing matches, so callers check HasAbility beforehand. Enemies
			// show the ability label; other units get IsWeakness set instead.
			AbilityInfo ability = targetUnit.First((AbilityInfo x) => x.SubAbilityGroupType == abilityGroupType);
			if (this.battleUnitInfo.unitType == UnitType.Enemy)
			{
				MasterController.Instance.battleUIController.abilityLabelController.SetRow(ability.name);
			}
			else
			{
				this.battleUnitInfo.IsWeakness = true;
				this.battleUnitInfo.IsWeakness = true;
			}
			return ability;
		}

		private AbilityInfo GetAbilityInfoSub(List<AbilityInfo> targetUnit, string subAbility_substring)
		{
			// Matches on a substring of the sub-type's enum name and throws when none matches.
			// Only enemies get a label here.
			AbilityInfo ability = targetUnit.First((AbilityInfo x) => x.SubAbilityGroupType.ToString().Contains(subAbility_substring));
			if (this.battleUnitInfo.unitType == UnitType.Enemy)
			{
				MasterController.Instance.battleUIController.abilityLabelController.SetRow(ability.name);
			}
			return ability;
		}
	}
}
