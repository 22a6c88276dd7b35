/*
 * In each LateUpdate after battle data is initialized, shows or hides every player's and enemy's
 * unit UI. The choice depends on whether the unit's position is inside the battle camera's view.
 * Setting CheckVisiblityFlag to false turns the check off.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Common;

namespace App.Scene.Battle.Unit
{
    /// <summary>
    /// Camera checks visibility of Units' UI.
    ///   ONLY updates when MasterController.dataInitComplete is true.
    /// </summary>
    public sealed class UnitsUIVisibility : MonoBehaviour
    {
        private List<UnitPlayer> players;
        private List<UnitEnemy> enemies;
        private Camera cameraWorld;
		public bool CheckVisiblityFlag = true;

        private void Start()
        {
            // Holds the controller's list references, so units added to these lists later are also
            // checked.
            players = Singleton<MasterController>.Instance.unitsController.players;
            enemies = Singleton<MasterController>.Instance.unitsController.enemies;
            cameraWorld = Singleton<MasterController>.Instance.battleCamera;
        }

        private void LateUpdate()
        {
			if (!Singleton<MasterController>.Instance.dataInitComplete || !CheckVisiblityFlag)
            {
                return;
            }

            CheckVisibilityUnits();
        }

        private void CheckVisibilityUnits()
        {
            for (int i = 0; i < players.Count; i++)
            {
                if (isVisibleByCamera(players[i].transform))
				{
                    players[i].graphicController.uiController.gameObject.SetActive(true);
				}
				else
				{
					players[i].graphicController.uiController.gameObject.SetActive(false);
				}
            }

            for (int i = 0; i < enemies.Count; i++)
            {
				if(isVisibleByCamera(enemies[i].transform))
				{
					enemies[i].graphicController.uiController.gameObject.SetActive(true);
				}
				else
				{
					enemies[i].graphicController.uiController.gameObject.SetActive(false);	
				}
            }
        }

        private bool isVisibleByCamera(Transform target)
        {
            Vector3 screenPoint = cameraWorld.WorldToViewportPoint(target.position);

            // Visible means the transform's pivot is in front of the camera and strictly inside
            // the viewport. A pivot at (0.5, 1.02, 10) is hidden, and so is a unit whose body
            // shows while its pivot is off-screen.
            return screenPoint.z > 0 && screenPoint.x > 0 && screenPoint.x < 1 && screenPoint.y > 0 && screenPoint.y < 1;
        }
    }
}
