/*
 * Builds an enemy's floating UI from the EnemyUIEF prefab under the shared unit UI root, names it
 * after the enemy and passes the enemy's battle info to it. Battle skill changes take one of two
 * paths. Types whose name contains buff become icons in the UI. State skills instead spawn or
 * despawn a named effect on the enemy's top anchor, using the pool_effects pool.
 */
using UnityEngine;

using App.Api.EnumModel;
using App.Common;
using App.Define.Resource;
using App.Manager;
using App.Scene.Battle.Unit;
using App.Api.DomainModel;

namespace App.Scene.Battle.UI
{
	public class EnemyGraphicController : UnitGraphicController
	{
		public Enemy2DUIController uiController { get; set; }
		
		public GameObject baseAura;

		public void InitData(UnitEnemy unitEnemy, BattleAttackEnemy attackEnemyInfo, EnemyType enemyType)
		{
			efGO = NGUITools.AddChild(MasterController.Instance.unitUI, Resources.Load(PrefabDirectoryPath.BattleUI.StringValue() + "EnemyUIEF") as GameObject);
			uiController = efGO.GetComponent<Enemy2DUIController>();

			efGO.name = unitEnemy.gameObject.name;
			uiController.target = gameObject;
			InitDataBase(uiController);
			uiController.InitData(unitEnemy.battleUnitInfo, attackEnemyInfo, enemyType);
		}

		public void AddBattleSkillIcon(BattleSkillType battleSkillType)
		{
			if(battleSkillType.ToString().Contains("buff"))
			{
				uiController.AddBattleSkillIcon(battleSkillType);
			}
			else if(BattleSkillInfo.IsStateBattleSkilll(battleSkillType))
			{
				Transform statetTm = EffectManager.Instance.Spawn(battleSkillType.ToString(), unitEffects.top.position, unitEffects.top, 1f, AttributeType.none, "pool_effects");
				// The spawned effect takes the skill's name so that RemoveBattleSkillIcon can find
				// it again by name under the top anchor.
				statetTm.name = battleSkillType.ToString();
			}
		}

		public void RemoveBattleSkillIcon(BattleSkillType battleSkillType)
		{
			if (battleSkillType.ToString().Contains("buff"))
			{
				uiController.RemoveBattleSkillIcon(battleSkillType);
			}
			else if (BattleSkillInfo.IsStateBattleSkilll(battleSkillType))
			{
				Transform effect = unitEffects.top.GetChildTransformRecursive(battleSkillType.ToString());
				EffectManager.Instance.Despawn(effect, "pool_effects");
			}
		}
	}
}
