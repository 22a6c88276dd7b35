/*
 * Holds a battle state's skill type, its damage per turn as a whole percentage, and its turn
 * count. GetPercentage turns a value such as 25 into 0.25.
 */
using System;
using App.Api.EnumModel;

namespace App.Scene.Battle.Combat
{
	[Serializable]
	public sealed class BattleStateInfo
	{
		public BattleSkillType battleSkillType;
		public int percentageDamagePerTurn;
		public int turns;

		public BattleStateInfo (BattleSkillType skillStateType, int damagePerTurn, int turns)
		{
			this.battleSkillType = skillStateType;
			this.percentageDamagePerTurn = damagePerTurn;
			this.turns = turns;
		}

		public float GetPercentage ()
		{
			float modifiedPercent = percentageDamagePerTurn / 100f;
			return modifiedPercent;
		}
	}
}
