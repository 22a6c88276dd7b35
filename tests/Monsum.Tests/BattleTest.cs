using App.Define.Battle;
using UnityEngine;

namespace Monsum.Tests
{
	// A test that plays in the battle: its view, turns and shots.
	public abstract class BattleTest : GameTest
	{
		protected const string View = "BattleScene/UI Root/Container/BattleSceneView/";
		protected const string Pull = View + "pull_touch";
		protected const string Main = "MainScene/UI Root/Container/";
		protected const string Result = "BattleResultScene/UI Root/Container/";

		protected static MasterController Master { get { return MasterController.Instance; } }

		// A new player whose tutorial battle is not done goes from the download screen into the tutorial battle.
		protected void EnterTutorialBattle()
		{
			Register("Tester", newUser: true);
			WaitFor(Pull, 3000);
			WaitForTurn(0);
		}

		// From a stage's row, alone with the support user at `support`, into the battle.
		protected static void EnterStage(string row, string support)
		{
			Tap(Main + "StageSelectSceneView/Container/Scroll/Table/" + row);
			Tap(Main + "MultiPlaySelectMenuView/Panel/MultiMenu/Host/BtnSolo");
			Tap("StagePreparationScene/UI Root/Container/SupportUserSelectSceneView/Container/Scroll/Table/" + support);
			Tap("StagePreparationScene/UI Root/Container/StagePreparationSceneView/Panel/BtnPreparation");
			WaitFor(Pull, 3000);
		}

		// Each player in turn shoots at the enemy until it falls; then the win is tapped.
		protected static void ShootUntilWon()
		{
			var units = Master.unitsController;
			// At most 8 turns, so a battle that the shots never win still leaves the loop.
			for (int turn = 0; turn < 8 && units.enemies.Count > 0; turn++)
			{
				WaitForTurn(units.battleIdActivePlayer);
				// The enemy can fall while the turn is awaited. ShootAtEnemy reads enemies[0],
				// which would throw on an empty list.
				if (units.enemies.Count > 0) ShootAtEnemy();
			}
			WaitFor(View + "BattleUIMenusManager/win_ui", 1800);
			Player.Tap(View + "BattleUIMenusManager/win_ui");
		}

		// From a stage's row through the battle won by shots to the results.
		protected static void WinStage(string row, string support)
		{
			EnterStage(row, support);
			ShootUntilWon();
			WaitFor(Result + "BattleResult1SceneView/Container/StageMissionReward/1/Label", 1800);
		}

		// Runs frames until the battle waits for the player `active` to be pulled.
		protected static void WaitForTurn(int active)
		{
			// Gives up after 300 × 10 = 3000 frames even if the turn never comes; nothing fails
			// here.
			for (int i = 0; i < 300 && !(Master.turnsController.gamePhase == GamePhase.Player && Master.unitsController.battleIdActivePlayer == active
				&& !Master.turnsController.StartActionPlayer && Master.turnsController.isInButtle); i++) Engine.RunFrames(10);
			Engine.RunFrames(60);
		}

		// The active player is pulled back, away from the enemy, and let go: it flies at the enemy.
		protected static void ShootAtEnemy(string pull = Pull)
		{
			var from = Master.unitsController.GetActivePlayer().transform.position;
			var to = Master.unitsController.enemies[0].transform.position;
			// The ground is the x–z plane, so world z becomes the drag's y. For example, an enemy
			// straight ahead along +z gives an aim of (0, 90) and a drag from (320, 568) to (320,
			// 478).
			var aim = new Vector2(to.x - from.x, to.z - from.z).normalized * 90f;
			Player.Drag(new Vector2(320, 568), new Vector2(320, 568) - aim, pull);
		}
	}
}
