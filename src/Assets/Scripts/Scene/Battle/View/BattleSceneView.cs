/*
 * Battle scene view that hands UI setup to MasterController on Init, turns on the battle camera
 * only once the fade-in ends, and hides both the shared header and footer.
 */
using UnityEngine;
using System;
using App;
using App.Data;
using App.Scene.Battle;
using App.Common;
using App.Manager;
using App.Scene.Title;

namespace App.View.Battle
{
	public class BattleSceneView : App.View.Common.MonsumSceneViewBase
	{
		public System.Action OnClickBackScene;
		public System.Action OnClickNextScene;
		public System.Action OnCompletePausePopUp;
		public System.Action ShowStonesPopUp;

		public override void Init ()
		{
			MasterController.Instance.InitUIBattle();
		}

		public override void AfterFadeIn()
		{
			// Done here rather than in Init, so the battle camera starts rendering only after the
			// fade-in has completed.
			MasterController.Instance.battleCamera.enabled = true;
		}
		public override bool ShowHeader {
			get {
				return false;
			}
		}
		
		public override bool ShowFooter {
			get {
				return false;
			}
		}
	}
}
