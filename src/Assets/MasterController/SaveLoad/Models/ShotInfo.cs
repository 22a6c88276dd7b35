/*
 * Captures the active player's aim direction, shot strength and skill selections from the live
 * battle, then replays those selections onto the battle UI's skill buttons; SaveShotInfo only
 * reads state and LoadShotInfo only sets button Selected flags.
 */
using UnityEngine;
using App.Common;
using App.Scene.Battle.Unit;

namespace App.Scene.Battle.SaveLoad {
	[System.Serializable]
	public class ShotInfo {
		public SerializableVector3 direction;
		public SerializableVector3 toDirection;
		public float strengh;
		public float distance;
		public bool specialSkillSelected;
		public bool battleSkillSelected_1;
		public bool battleSkillSelected_2;

		public ShotInfo () {
		}

		public void SaveShotInfo () {
			UnitPlayer player = Singleton<MasterController>.Instance.unitsController.GetActivePlayer ();
			this.direction = player.PlayerForward;
			this.strengh = player.strengh_shot;
			// The count checks keep a player with fewer than two battle skills from indexing past
			// the list, so a missing skill leaves its flag false.
			if (player.battleUnitInfo.battleSkills.Count > 0) {
				battleSkillSelected_1 = player.battleUnitInfo.battleSkills [0].isSelected;
			}
			if (player.battleUnitInfo.battleSkills.Count > 1) {
				battleSkillSelected_2 = player.battleUnitInfo.battleSkills [1].isSelected;
			}
			specialSkillSelected = player.battleUnitInfo.specialSkillChecker.SpecialSkillSelected;
		}

		public void LoadShotInfo () {
			// Because of the else-if, only the first button is reselected when both battle skill
			// flags are set; the special skill is handled separately below.
			if (battleSkillSelected_1) {
				Singleton<MasterController>.Instance.battleUIController.FooterTopController.SkillsController.BattleSkillButtons [0].Selected = true;
			} else if (battleSkillSelected_2) {
				Singleton<MasterController>.Instance.battleUIController.FooterTopController.SkillsController.BattleSkillButtons [1].Selected = true;
			}
			if (specialSkillSelected)
				Singleton<MasterController>.Instance.battleUIController.FooterTopController.SkillsController.SpecialSkillButton.Selected = true;
		}
	}
}
