/*
 * Keeps a unit's active battle skills, plus the subset that grant an attribute, and keeps outside
 * state in step as skills come and go. Add does one of three things: it replaces a buff or debuff
 * whose key has the same ending, gives a repeated non-buff skill its turns back, or appends a new
 * entry. Remove undoes each side effect of one skill. Both methods update the grant list, the
 * player's grant icon and the hate anchor list. BattleSkillChecker holds this same
 * activeBattleSkillList object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using App.Common;
using App.Manager;
using App.Scene.Battle.Unit;
using App.Api.DomainModel;
using App.Api.EnumModel;
using App.Define.Battle;
using System.Linq;

namespace App.Scene.Battle.Combat
{
	[Serializable]
	public sealed class ActiveBattleSkills
	{
		/// <summary>
		/// Every active skill, in the order applied. Get and Remove act on the first entry of a
		/// given type.
		/// </summary>
		public List<ActiveBattleSkillInfo> activeBattleSkillList;
		/// <summary>
		/// Grant skills, with the newest accepted one at index 0. Its attribute and icon are the
		/// ones used.
		/// </summary>
		public List<ActiveBattleSkillInfo> activeGrantSkill;

		public ActiveBattleSkills ()
		{
			this.activeBattleSkillList = new List<ActiveBattleSkillInfo> ();
			this.activeGrantSkill = new List<ActiveBattleSkillInfo> ();
		}

		public bool HasGrantBattleSkill {
			get {
				return activeBattleSkillList.Any (x => x.battleSkillInfo.IsGrant);
			}
		}

		public bool IsAbilitySealed {
			get {
				return activeBattleSkillList.Any (x => x.battleSkillInfo.BattleSkillType == BattleSkillType.ability_sealed);
			}
		}

		public ActiveBattleSkillInfo Get (BattleSkillType battleSkillType)
		{
			return activeBattleSkillList.FirstOrDefault (x => x.battleSkillInfo.BattleSkillType == battleSkillType);
		}

		/// <summary>
		/// Returns the entry that now holds the skill. applyEffectIcon is only ever cleared, when
		/// an existing entry is refreshed instead of added, so otherwise the caller's value passes
		/// through.
		/// </summary>
		public ActiveBattleSkillInfo Add (CombatBattleSkillInfo combatBattleSkill, BattleUnitInfo battleUnitInfo, ref bool applyEffectIcon)
		{
			ActiveBattleSkillInfo activeBattleSkillInfo;
			if (combatBattleSkill.battleSkillInfo.IsBuff || combatBattleSkill.battleSkillInfo.IsDebuff) {
				// Buffs and debuffs overwrite by the last two underscore segments of their key.
				// For example, a key "skill_up_attack" gives "up_attack", which matches any active
				// key containing it. A key needs at least one underscore, or the index drops below
				// zero.
				var battleSkillKey = combatBattleSkill.battleSkillInfo.battle_skill_key.Split ('_');
				var battle_skill_overwrite_name = string.Format ("{0}_{1}", battleSkillKey [battleSkillKey.Length - 2], battleSkillKey [battleSkillKey.Length - 1]);
				var search = activeBattleSkillList.FirstOrDefault (x => x.battleSkillInfo.battle_skill_key.Contains (battle_skill_overwrite_name) == true);
				if (search != null) {
					// Removes the first active skill of the matched entry's type, with all of
					// Remove's side effects, before the new entry is appended.
					Remove (search.battleSkillInfo.BattleSkillType, battleUnitInfo);
				}
				activeBattleSkillInfo = new ActiveBattleSkillInfo (combatBattleSkill);
				activeBattleSkillList.Add (activeBattleSkillInfo);
			} else {
				// Non-buff skills with the same key do not stack. The existing entry gets its full
				// turn_duration back and no new icon is requested.
				if (activeBattleSkillList.Any (x => x.battleSkillInfo.key == combatBattleSkill.battleSkillInfo.key)) {
					activeBattleSkillInfo = activeBattleSkillList.First (x => x.battleSkillInfo.key == combatBattleSkill.battleSkillInfo.key);
					activeBattleSkillInfo.ResetTurns ();

					applyEffectIcon = false;
				} else {
					activeBattleSkillInfo = new ActiveBattleSkillInfo (combatBattleSkill);
					activeBattleSkillList.Add (activeBattleSkillInfo);
				}
			}

			if (combatBattleSkill.battleSkillInfo.IsGrant) {
				AddGrant (activeBattleSkillInfo, battleUnitInfo);
				ApplyGrantSkill (battleUnitInfo);
			}

			if (combatBattleSkill.battleSkillInfo.BattleSkillType == BattleSkillType.hate_anchor) {
				var hate_anchor_priority = Singleton<MasterController>.Instance.unitsController.HateAnchor;
				hate_anchor_priority.Add (battleUnitInfo.battleId);
			}

			return activeBattleSkillInfo;
		}

		public void Remove (BattleSkillType battleSkillType, BattleUnitInfo battleUnitInfo)
		{
			// Does nothing if no skill of this type is active. Otherwise only the first match is
			// removed.
			var search = activeBattleSkillList.FirstOrDefault (x => x.battleSkillInfo.BattleSkillType == battleSkillType);
			if (search == null) {
				return;
			}

			// Returns the effect to the pool and clears the reference so it cannot be despawned
			// twice.
			if (search.battleSkillInfo.IsState && search.effectRef != null) {
				Singleton<EffectManager>.Instance.Despawn (search.effectRef, "pool_effects");
				search.effectRef = null;
			}

			if (battleUnitInfo.unitType == UnitType.Enemy) {
				battleUnitInfo.unitEnemyRef.graphicController
					.RemoveBattleSkillIcon (battleSkillType);
			} else if (battleUnitInfo.unitType == UnitType.Player) {
				battleUnitInfo.unitPlayerRef.graphicController
					.RemoveBattleSkillIcon (battleSkillType);
			}

			// For a player whose removed skill has a damage type other than unit, the damage type
			// goes back to the value BattleSkillChecker captured at construction.
			if (battleUnitInfo.unitType == UnitType.Player && search.battleSkillInfo.DamageType != DamageType.unit) {
				battleUnitInfo.battleSkillChecker.DeleteDamageType ();
			}

			if (EnumModelEx.IsGrant (battleSkillType)) {
				RemoveGrant (battleSkillType);
				ApplyGrantSkill (battleUnitInfo);
			}

			if (battleSkillType == BattleSkillType.hate_anchor) {
				var hate_anchor_priority = Singleton<MasterController>.Instance.unitsController.HateAnchor;
				hate_anchor_priority.Remove (battleUnitInfo.battleId);
			}

			activeBattleSkillList.Remove (search);
		}

		public bool HasParalisys ()
		{
			return activeBattleSkillList.Any (x => x.battleSkillInfo.BattleSkillType == BattleSkillType.paralysis);
		}

		public bool HasHateAnchor ()
		{
			return activeBattleSkillList.Any (x => x.battleSkillInfo.BattleSkillType == BattleSkillType.hate_anchor);
		}

		public void UpdateTurnLast (int remainTurns)
		{
			// Sets the turns on the most recently appended entry. The list must not be empty, or
			// the index is -1 and the call throws.
			activeBattleSkillList [activeBattleSkillList.Count - 1].remainTurns = remainTurns;
		}

		public AttributeType GetGrantAttributeType ()
		{
			if (activeGrantSkill.Count <= 0) {
				return AttributeType.none;
			}

			var search = activeGrantSkill.First ();
			return search.battleSkillInfo.AttributeType;
		}

		private void AddGrant (ActiveBattleSkillInfo activeBattleSkillInfo, BattleUnitInfo battleUnitInfo)
		{
			// Example: an active grant of the same type with 3 turns left beats a new one with 2,
			// and the new one is not listed. A new one with 3 or more replaces it.
			var search = activeGrantSkill.FirstOrDefault (x => x.battleSkillInfo.BattleSkillType == activeBattleSkillInfo.battleSkillInfo.BattleSkillType);
			if (search != null) {
				if (search.remainTurns > activeBattleSkillInfo.remainTurns) {
					return;
				}

				activeGrantSkill.Remove (search);
			}

			activeGrantSkill.Insert (0, activeBattleSkillInfo);
		}

		private void RemoveGrant (BattleSkillType battleSkillType)
		{
			var search = activeGrantSkill.FirstOrDefault (x => x.battleSkillInfo.BattleSkillType == battleSkillType);
			if (search == null) {
				return;
			}

			activeGrantSkill.Remove (search);
		}

		private void ApplyGrantSkill (BattleUnitInfo battleUnitInfo)
		{
			if (activeGrantSkill.Count == 0) {
				return;
			}

			SetBattleSkillIcon (battleUnitInfo);
		}

		private void SetBattleSkillIcon (BattleUnitInfo battleUnitInfo)
		{
			if (battleUnitInfo.unitType != UnitType.Player) {
				return;
			}

			if (activeGrantSkill.Count > 0) {
				var addBattleSkill = activeGrantSkill.First ().battleSkillInfo.BattleSkillType;
				battleUnitInfo.unitPlayerRef.graphicController.AddBattleSkillIcon (addBattleSkill);
			} else {
				battleUnitInfo.unitPlayerRef.graphicController.RemoveAttributeBattleSkillIcon ();
			}
		}
	}
}
