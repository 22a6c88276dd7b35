/*
 * Drives one enemy's floating UI: the HP bar, the turns-until-attack indicator, the physical and
 * magical buff icon rows, the target marker and the footer. InitData records the enemy type, and
 * later calls branch on it. A normal enemy uses its own bar and turns group. A boss hides both and
 * writes to the shared boss bar and boss turn group on the battle UI controller instead. The
 * TurnCount setter redraws the indicator on every assignment.
 */
using App.Api.EnumModel;
using App.Scene.Battle.Unit;
using UnityEngine;

namespace App.Scene.Battle.UI
{
	public class Enemy2DUIController : Unit2DUIController
	{
		[SerializeField]
		private EnemyBar hpBar;
		[SerializeField]
		private GameObject turnsGroup;
		[SerializeField]
		private UISprite turnsSpriteBackground;

		[SerializeField]
		private GameObject buffIconPrefab;
		[SerializeField]
		private BattleSkillIcon bs_physical;
		[SerializeField]
		private BattleSkillIcon bs_magical;
		[SerializeField]
		private GameObject targetSP;

		/// <summary>
		/// Set only in InitData, and both SetHPBar and the TurnCount setter branch on it.
		/// </summary>
		private EnemyType enemyType;

		protected int turnsCount;

		public bool HpBarVisible
		{
			get
			{
				return hpBar.gameObject.activeSelf;
			}
			set
			{
				hpBar.gameObject.SetActive(value);
			}
		}

		public bool TurnsGroupVisible
		{
			get
			{
				return turnsGroup.activeSelf;
			}
			set
			{
				turnsGroup.SetActive(value);
			}
		}

		public bool HpBarAnimating
		{
			get
			{
				return hpBar.IsAnimating;
			}
		}

		public int TurnCount
		{
			get { return turnsCount; }

			set
			{
				// The count is stored for every type, but only normal and boss enemies get a
				// display change. For a boss, nothing is drawn while the battle UI or its boss
				// turn group is absent.
				turnsCount = value;

				if (enemyType == EnemyType.normal)
				{
					UpdateAttackBackground(turnsCount, turnsGroup);
				}
				else if (enemyType == EnemyType.boss)
				{
					if(MasterController.Instance.battleUIController != null && MasterController.Instance.battleUIController.turnBossGroup != null)
					{
						UpdateAttackBackground(turnsCount, MasterController.Instance.battleUIController.turnBossGroup);
					}
				}
			}
		}

		private void UpdateAttackBackground(int turn_count, GameObject target)
		{
			// Counts 1, 2 and 3 activate the target and give it one of three sprites. Any other
			// value, including 0 or a negative count, hides it. For example, a count of 2 shows
			// the group with the second sprite.
			switch (turn_count)
			{
				case 1:
					target.SetActive(true);
					target.GetComponent<UISprite>().spriteName = "ex_rd";
					break;
				case 2:
					target.SetActive(true);
					target.GetComponent<UISprite>().spriteName = "ex_yl";
					break;
				case 3:
					target.SetActive(true);
					target.GetComponent<UISprite>().spriteName = "ex_gr";
					break;
				default:
					target.SetActive(false);
					break;
			}
		}

		public void SetHPBar(float value , bool animation = true)
		{
			// Boss HP goes to the shared boss bar, normal HP goes to this bar, and any other type
			// is ignored.
			if (enemyType == EnemyType.boss)
			{
				MasterController.Instance.battleUIController.SetValueBarBoss(value, animation);
			}
			else if (enemyType == EnemyType.normal)
			{
				hpBar.SetValueBar(value, animation);
			}
		}

        public void InitData(BattleEnemyInfo battleEnemyInfo, BattleAttackEnemy attackEnemyInfo, EnemyType enemyType)
        {
            this.enemyType = enemyType;
            bs_physical.InitData();
            bs_magical.InitData();

            // A boss hides its own bar and turns group because its HP and turns are shown through
            // the battle UI controller.
            if (enemyType == EnemyType.boss)
            {
                HpBarVisible = false;
                TurnsGroupVisible = false;
            }
            else
            {
                hpBar.InitData(battleEnemyInfo.max_hit_point, battleEnemyInfo.hit_point, true);
                HpBarVisible = true;
            }

            // Without attack info the turns group is hidden. With attack info, TurnCount decides
            // visibility through UpdateAttackBackground.
            if (attackEnemyInfo == null)
            {
                TurnsGroupVisible = false;
            }
            else
            {
                SetAttackEnemyInfo(attackEnemyInfo);
            }
            // Base setup and positioning run after the type-specific state is in place, and
            // initDataComplete is set last.
            InitData();
            CalculatePositionScale();
            initDataComplete = true;
        }

		public void SetAttackEnemyInfo(BattleAttackEnemy attackEnemyInfo)
		{
			TurnCount = attackEnemyInfo.currentCount;
		}

		public void AddBattleSkillIcon(BattleSkillType battleSkillType)
		{
			// Routing goes by the enum member's name: names containing _physical_ go to the
			// physical row, names containing _magical_ go to the magical row, and all other names
			// are dropped.
			if (battleSkillType.ToString().Contains("_physical_"))
			{
				bs_physical.Add(battleSkillType);
			}
			else if (battleSkillType.ToString().Contains("_magical_"))
			{
				bs_magical.Add(battleSkillType);
			}
		}

		public void RemoveBattleSkillIcon(BattleSkillType battleSkillType)
		{
			// Uses the same name-based routing as AddBattleSkillIcon, so a removal reaches the row
			// the icon was added to.
			if (battleSkillType.ToString().Contains("_physical_"))
			{
				bs_physical.Remove(battleSkillType);
			}
			else if (battleSkillType.ToString().Contains("_magical_"))
			{
				bs_magical.Remove(battleSkillType);
			}
		}

		public GameObject GetTurnsGroup()
		{
			return turnsGroup;
		}

		public void ShowTargetSp(bool state)
		{
			// Showing plays the marker's tween forward. Hiding deactivates the marker at once,
			// with no reverse tween.
			if (state)
			{
				targetSP.GetComponent<UIPlayTween>().Play(true);
			}
			else
			{
				targetSP.SetActive(false);
			}
		}

		public void SetVisible(bool state)
		{
			// Does nothing when no footer is set. The buff grid is toggled only if a child named
			// grid_buffs exists somewhere below this object.
			if (footer == null || footer.gameObject == null)
				return;

			footer.gameObject.SetActive(state);
			Transform grid_buff = transform.GetChildTransformRecursive("grid_buffs");
			if (grid_buff != null)
				grid_buff.gameObject.SetActive(state);
		}

		public void StopBarAnimation()
		{
			hpBar.StopAnimation();
		}
	}
}
