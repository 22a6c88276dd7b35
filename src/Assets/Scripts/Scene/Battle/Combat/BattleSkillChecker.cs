/*
 * Computes a unit's stat bonus from its active buffs, debuffs and night vision, and switches the
 * unit's damage type. CheckBattleSkills clears a reused bonus object and adds the night vision
 * share. It then calls, for each buff or debuff entry, the private method whose name equals that
 * entry's BattleSkillType. Every bonus is worked out from the base stats passed in, so the entries
 * add up and their order does not matter. The skill list is the same list object that
 * ActiveBattleSkills edits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using App.Scene.Battle.Unit;
using App.Api.EnumModel;
using App.Api.DomainModel;
using App.Common;
using App.Define.Battle;

namespace App.Scene.Battle.Combat
{
	public sealed class BattleSkillChecker
	{
		private BattleUnitInfo battleUnit;
		private List<ActiveBattleSkillInfo> activeBattleSkills;

		/// <summary>
		/// The damage type at construction, which DeleteDamageType restores.
		/// </summary>
		private DamageType originalDamageType;
	
		private Stats base_stats;
		private Stats buff_stats;

		public BattleSkillChecker (BattleUnitInfo battleUnit)
		{
			this.originalDamageType = battleUnit.damageType;
			this.battleUnit = battleUnit;
			this.activeBattleSkills = battleUnit.activeBattleSkillList.activeBattleSkillList;
			this.buff_stats = new Stats ();
		}

		public Stats CheckBattleSkills (Stats base_stats)
		{
			this.base_stats = base_stats;
			this.buff_stats.ResetData ();

			CheckNightVision ();

			activeBattleSkills.ForEach (delegate(ActiveBattleSkillInfo x) {
				InvokeBattleSkill (x);
			});

			// The same Stats object is returned on each call and reset by the next one, so a
			// caller that needs it past that point must keep a copy.
			return buff_stats;
		}

		private void InvokeBattleSkill (ActiveBattleSkillInfo activeBattleSkill)
		{
			if (activeBattleSkill.battleSkillInfo.IsBuff || activeBattleSkill.battleSkillInfo.IsDebuff) {
				// Dispatch is by name. Each buff or debuff type needs a private instance method
				// here with the same name and a (BattleUnitInfo, ActiveBattleSkillInfo) signature.
				// Otherwise GetMethod returns null and Invoke throws.
				MethodInfo method = GetType ().GetMethod (activeBattleSkill.battleSkillInfo.BattleSkillType.ToString (), BindingFlags.NonPublic | BindingFlags.Instance);
				method.Invoke (this, new object[] { battleUnit, activeBattleSkill });
			}
		}

		private void CheckNightVision(){
			// Night vision only counts at night and while ability_sealed is not active. The first
			// night_vision ability found is the one used.
			if (Singleton<MasterController>.Instance.mapManager.BackgroundType == BackgroundType.night) {
				if (!activeBattleSkills.Any (x => x.battleSkillInfo.BattleSkillType == BattleSkillType.ability_sealed)) {
					if (battleUnit.activeAbilities.Any (x => x.SubAbilityGroupType == SubAbilityGroupType.night_vision)) {
						
						var abilityInfo = battleUnit.activeAbilities.First (x => x.SubAbilityGroupType == SubAbilityGroupType.night_vision);
						var percent = abilityInfo.percentage;
						// The bonus uses the complement of the percentage. With percentage 0.8 and
						// base physical attack 100, percent is 0.2 and 20 is added.
						percent = 1f - percent;

						buff_stats.magic_attack += Mathf.RoundToInt (base_stats.magic_attack * percent);
						buff_stats.magic_defense += Mathf.RoundToInt (base_stats.magic_defense * percent);
						buff_stats.physical_attack += Mathf.RoundToInt (base_stats.physical_attack * percent);
						buff_stats.physical_defense += Mathf.RoundToInt (base_stats.physical_defense * percent);
					}
				}
			}
		}

		public bool IsGrantBattleSkill (ActiveBattleSkillInfo activeBattleSkill)
		{
			// Tested by enum name, so any type whose name contains "grant_" counts.
			return activeBattleSkill.battleSkillInfo.BattleSkillType.ToString ().Contains ("grant_");
		}

		public bool HasActiveBattleSkill (BattleSkillType battleSkillType)
		{
			return activeBattleSkills.Any (x => x.battleSkillInfo.BattleSkillType == battleSkillType);
		}

		public void GrantDamageType (DamageType damageType)
		{
			// Overwrites the unit's damage type. DeleteDamageType, called from
			// ActiveBattleSkills.Remove, puts back the captured one.
			battleUnit.damageType = damageType;
		}

		public void DeleteDamageType ()
		{
			battleUnit.damageType = originalDamageType;
		}

		#region Buff battleskill

		/// <summary>
		/// Down methods subtract, and up methods add, CalculateValue of the matching base stat,
		/// never of values that are already buffed.
		/// </summary>
		private void buff_down_physical_attack (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.physical_attack -= activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.physical_attack);
		}

		private void buff_up_physical_attack (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.physical_attack += activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.physical_attack);
		}

		private void buff_down_magical_attack (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.magic_attack -= activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.magic_attack);
		}

		private void buff_up_magical_attack (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.magic_attack += activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.magic_attack);
		}

		private void buff_down_physical_defense (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.physical_defense -= activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.physical_defense);
		}

		private void buff_up_physical_defense (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.physical_defense += activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.physical_defense);
		}

		private void buff_down_magical_defense (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.magic_defense -= activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.magic_defense);
		}

		private void buff_up_magical_defense (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.magic_defense += activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.magic_defense);
		}

		private void buff_down_locomotion (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.locomotion -= activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.locomotion);
		}

		private void buff_up_locomotion (BattleUnitInfo target, ActiveBattleSkillInfo activeBattleSkill)
		{
			buff_stats.locomotion += activeBattleSkill.battleSkillInfo.CalculateValue (base_stats.locomotion);
		}

		#endregion
	}
}
