/*
 * Wraps a battle skill for one combat with a use limit and flags. The limit comes from the skill's
 * use_times or from an explicit count.
 */
using System;
using App.Api.DomainModel;
using UnityEngine;

namespace App.Scene.Battle.Combat
{
	[Serializable]
	public sealed class CombatBattleSkillInfo
	{
		[SerializeField, Header ("Status")]
		private int useTimes;
	
		public int usedTimes;

		[SerializeField]
		private bool notUpdateUseTime;

		public bool notApplyDamageType;

		public bool notApplyAttributeType;

		public BattleSkillInfo battleSkillInfo;

		public bool isSelected;

		public int RemainUseTime {
			// Uses left. For example, a limit of 3 with 1 used gives 2.
			get { return useTimes - usedTimes; }
		}

		public CombatBattleSkillInfo (BattleSkillInfo battleSkillInfo, bool notUpdateUseTime = false, bool notApplyDamageType = false, bool notApplyAttributeType = false)
		{
			this.isSelected = false;
			this.battleSkillInfo = battleSkillInfo;
			this.notUpdateUseTime = notUpdateUseTime;
			this.notApplyDamageType = notApplyDamageType;
			this.notApplyAttributeType = notApplyAttributeType;

			this.useTimes = battleSkillInfo.use_times;
		}

		public CombatBattleSkillInfo (BattleSkillInfo battleSkillInfo, int useTimes, bool notUpdateUseTime = false, bool notApplyDamageType = false, bool notApplyAttributeType = false)
		{
			this.isSelected = false;
			this.battleSkillInfo = battleSkillInfo;
			this.notUpdateUseTime = notUpdateUseTime;
			this.notApplyDamageType = notApplyDamageType;
			this.notApplyAttributeType = notApplyAttributeType;
			this.useTimes = useTimes;
		}

		public bool CanBeDeleted ()
		{
			// Deletable exactly when the use counter is frozen.
			return notUpdateUseTime;
		}

		public void UpdateUseCounter ()
		{
			// A frozen counter never changes. Otherwise counting stops once no uses are left, so a
			// limit of 3 ends at 3 used.
			if (notUpdateUseTime) {
				return;
			}

			if (RemainUseTime == 0) {
				return;
			}

			usedTimes++;
		}
	}
}
