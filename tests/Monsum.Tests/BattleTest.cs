using App.Define.Battle;
using UnityEngine;

namespace Monsum.Tests
{
	// A test that plays in the battle: its view, turns and shots.
	public abstract class BattleTest : GameTest
	{
		protected const string View = "BattleScene/UI Root/Container/BattleSceneView/";
		protected const string Pull = View + "pull_touch";

		protected static MasterController Master { get { return MasterController.Instance; } }

		// A new player whose tutorial battle is not done goes from the download screen into the tutorial battle.
		protected void EnterTutorialBattle()
		{
			Register("Tester", newUser: true);
			WaitFor(Pull, 3000);
			WaitForTurn(0);
		}

		// Runs frames until the battle waits for the player `active` to be pulled.
		protected static void WaitForTurn(int active)
		{
			for (int i = 0; i < 300 && !(Master.turnsController.gamePhase == GamePhase.Player && Master.unitsController.battleIdActivePlayer == active
				&& !Master.turnsController.StartActionPlayer && Master.turnsController.isInButtle); i++) Engine.RunFrames(10);
			Engine.RunFrames(60);
		}

		// The active player is pulled back, away from the enemy, and let go: it flies at the enemy.
		protected static void ShootAtEnemy(string pull = Pull)
		{
			var from = Master.unitsController.GetActivePlayer().transform.position;
			var to = Master.unitsController.enemies[0].transform.position;
			var aim = new Vector2(to.x - from.x, to.z - from.z).normalized * 90f;
			Player.Drag(new Vector2(320, 568), new Vector2(320, 568) - aim, pull);
		}
	}
}
