/*
 * Handles clicks on tutorial colliders by object name. The two skill colliders pass the click to
 * the first battle skill button or the special skill button and set the matching tutorial flag.
 * screen_touch only sets its flag, and any other name does nothing.
 */
using UnityEngine;
using App.Common;

namespace App.Scene.Battle.UI.Tutorial
{
	public class TutorialTouchController : MonoBehaviour
	{
		public void OnClick()
		{
			if (transform.name == "battle_skill")
			{
				MasterController.Instance.battleUIController.FooterTopController.SkillsController.BattleSkillButtons[0].OnClick();

				TutorialController.Instance.battleSkillTouched = true;
			}
			else if (transform.name == "special_skill")
			{
				MasterController.Instance.battleUIController.FooterTopController.SkillsController.SpecialSkillButton.OnClick();

				TutorialController.Instance.specialSkillTouched = true;
			}
			else if (transform.name == "screen_touch")
			{
				TutorialController.Instance.screenTouched = true;
			}
		}
	}
}
