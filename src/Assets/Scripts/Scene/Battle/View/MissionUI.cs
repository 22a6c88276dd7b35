/*
 * Shows one sub mission row: an on or off star sprite chosen by the achieve flag, and the mission
 * name.
 */
using UnityEngine;
using App.Api.DomainModel;

namespace App.View.Battle
{
		public class MissionUI : MonoBehaviour
		{
				[SerializeField]
				UISprite mission_status;
				[SerializeField]
				App.View.Common.MonsumGameFontLabel mission_name;
				public void Init (SubMissionInfo subMissionInfo)
				{
						// ミッションを達成しているか
						if (subMissionInfo.acheive_flag) {
								mission_status.spriteName = "millionstar_on";
						} else {
								mission_status.spriteName = "millionstar_off";
						}
						mission_name.text = subMissionInfo.name;
				}
		}
}
