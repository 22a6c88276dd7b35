/*
 * Looks up an enemy attack definition by key in the cached static data and keeps a turn countdown
 * that starts at that definition's turn value and can be reset to it.
 */
using System;
using App.Api.DomainModel;
using App.Data.Cache;
using System.Linq;
namespace App.Scene.Battle.Unit
{
	[Serializable]
	public sealed class BattleAttackEnemy
	{
		public EnemyAttackInfo enemyAttackInfo;
		public int currentCount;
		public int maxCount;
		public BattleAttackEnemy(string enemyAttackKey)
		{
			this.enemyAttackInfo = MonsumCache.StaticData.enemy_attack_infos.FirstOrDefault((EnemyAttackInfo x) => x.key == enemyAttackKey);
			this.currentCount = this.enemyAttackInfo.turn;
			this.maxCount = this.enemyAttackInfo.turn;
		}
		public void RestartCount()
		{
			this.currentCount = this.enemyAttackInfo.turn;
		}
	}
}
