/*
 * Records which player killed which enemy by battle id, storing -1 when there is no player; the
 * enemy must be non-null.
 */
using UnityEngine;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.SaveLoad
{
	[System.Serializable]
	public class KillEnemyMulti
	{
		public int playerBattleId;
		public int enemyBattleId;

		public KillEnemyMulti (UnitPlayer unitPlayer, UnitEnemy unitEnemy)
		{
			if (unitPlayer != null) {
				this.playerBattleId = unitPlayer.battleUnitInfo.battleId;
			} else {
				this.playerBattleId = -1;
			}
			this.enemyBattleId = unitEnemy.battleUnitInfo.battleId;
		}
	}
}
