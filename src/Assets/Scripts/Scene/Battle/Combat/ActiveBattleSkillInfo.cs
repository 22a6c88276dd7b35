/*
 * Tracks one battle skill applied to a unit: its skill data, the turns it has left, and an effect
 * transform that ActiveBattleSkills.Remove despawns for state skills.
 */
using System;
using UnityEngine;

namespace App.Scene.Battle.Combat
{
	[Serializable]
	public sealed class ActiveBattleSkillInfo
	{
		public int remainTurns;
		public Transform effectRef;
		public App.Api.DomainModel.BattleSkillInfo battleSkillInfo;

		public ActiveBattleSkillInfo (CombatBattleSkillInfo combatBattleSkillInfo)
		{
			this.battleSkillInfo = combatBattleSkillInfo.battleSkillInfo;
			this.remainTurns = battleSkillInfo.turn_duration;
		}

		public void ResetTurns ()
		{
			this.remainTurns = battleSkillInfo.turn_duration;
		}
	}
}
