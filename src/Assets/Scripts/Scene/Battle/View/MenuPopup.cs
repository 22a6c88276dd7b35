/*
 * Fills the battle menu popup with the quest name, the stage name with its current and total map
 * count, and one row per sub mission. Init shows only as many mission rows in the grid as there
 * are submissions and hides the rest, then initialises each shown row's MissionUI.
 */
using UnityEngine;

namespace App.View.Battle
{
		public class MenuPopup : MonoBehaviour
		{
				[SerializeField]
				App.View.Common.MonsumGameFontLabel quest_name;
				[SerializeField]
				App.View.Common.MonsumGameFontLabel stage_name;
				[SerializeField]
				UIGrid mission_grid;
				[SerializeField]
				GameObject mission_prefab;
				public void Init (App.Api.Stages.PreparationResponse stagePreparation)
				{
						quest_name.text = stagePreparation.quest_name;
					  
						App.Scene.Battle.Controller.MapManager mapManager = MasterController.Instance.mapManager;
						// For stage "X" on map 2 of 3, the label reads "X (2/3)".
						stage_name.text = string.Format ("{0} ({1}/{2})", stagePreparation.stage_name, mapManager.CurrentMapId, mapManager.NumMaps);

						// ミッションの数だけ表示し、残りはオフにする
						int count = stagePreparation.submissions.Length;
						// The rows are existing grid children and are not instantiated here, so
						// the grid must already hold at least as many children as there are
						// submissions.
						for (int i = 0; i < mission_grid.transform.childCount; i++) {
								if (i < count) {
										mission_grid.transform.GetChild (i).gameObject.SetActive (true);
								} else {
										mission_grid.transform.GetChild (i).gameObject.SetActive (false);
								}
						}
						// ミッション情報を設定する
						for (int i = 0; i < stagePreparation.submissions.Length; i++) {
								// Each row must carry a MissionUI component, since the result of
								// GetComponent is used without a check.
								mission_grid.transform.GetChild (i).GetComponent<MissionUI> ().Init (stagePreparation.submissions [i]);
						}
				}
		}
}
