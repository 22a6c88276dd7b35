using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class BattleTests : GameTest
	{
		const string Pull = "BattleScene/UI Root/Container/BattleSceneView/PullTouchUIController";

		// A new player whose tutorial battle is not done goes from the download screen into the tutorial battle.
		void EnterTutorialBattle()
		{
			Server.Seed.user.tutorial_battle_complete = false;
			Register("Tester");
			WaitFor(Pull, 3000);
		}

		static void Dump(string what)
		{
			var m = MasterController.Instance;
			var e = m.unitsController.enemies.Select(x => x.name + " hp=" + x.battleUnitInfo.hit_point + " pos=" + x.transform.position);
			var p = m.unitsController.players.Select(x => x.name + " pos=" + x.transform.position + " fwd=" + x.PlayerForward);
			Console.WriteLine("== " + what + " t=" + Time.time + " inBattle=" + m.turnsController.isInButtle + " phase=" + m.turnsController.gamePhase + " active=" + m.unitsController.battleIdActivePlayer + " startAction=" + m.turnsController.StartActionPlayer);
			Console.WriteLine("   enemies: " + string.Join("; ", e.ToArray()));
			Console.WriteLine("   players: " + string.Join("; ", p.ToArray()));
			var pull = m.battleUIController.PullTouchUIController;
			var f = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			Console.WriteLine("   pull: " + string.Join(" ", new[] { "strenghShot", "distance", "initPos", "currentPos", "toDirection", "pullMaxPixels" }.Select(n => n + "=" + typeof(App.Scene.Battle.UI.PullTouchUIController).GetField(n, f).GetValue(pull)).ToArray()) + " released=" + pull.IsReleaseComplete + " cancel=" + pull.CancelShot);
			foreach (var u in UnityEngine.Object.FindObjectsOfType<App.Scene.Battle.Unit.UnitPlayer>()) Console.WriteLine("   unitplayer " + u.name + " parent=" + (u.transform.parent == null ? "-" : u.transform.parent.name) + " mc=" + (typeof(App.Scene.Battle.Unit.UnitPlayer).GetField("masterController", f).GetValue(u) != null) + " moving=" + u.movementUnit.isMoving + " ended=" + u.movementUnit.isMovementEnded + " dist=" + u.movementUnit.distance + " curve=" + (u.movementUnit.animationCurve == null ? "null" : u.movementUnit.animationCurve.keys.Length.ToString()) + " path=" + (u.movementUnit.pathMovement != null) + " speed=" + u.movementUnit.speed + " tag=" + u.tag);
		}

		// The active player is pulled back away from the enemy and let go: it flies at the enemy.
		static void ShootAtEnemy()
		{
			var m = MasterController.Instance;
			var from = m.unitsController.GetActivePlayer().transform.position;
			var to = m.unitsController.enemies[0].transform.position;
			var aim = new Vector2(to.x - from.x, to.z - from.z).normalized * 90f;
			Player.Drag(new Vector2(320, 568), new Vector2(320, 568) - aim, Pull);
		}

		static void WaitPlayerTurn(int active)
		{
			for (int i = 0; i < 100; i++)
			{
				var m = MasterController.Instance;
				if (m.turnsController.gamePhase == App.Define.Battle.GamePhase.Player && m.unitsController.battleIdActivePlayer == active && !m.turnsController.StartActionPlayer) { Engine.RunFrames(60); return; }
				Engine.RunFrames(30);
			}
			Dump("no turn");
		}

		[Fact]
		public void TutorialBattleFromStartToResult()
		{
			EnterTutorialBattle();
			WaitPlayerTurn(0);
			Dump("turn 1");
			ShootAtEnemy();
			WaitPlayerTurn(1);
			Dump("turn 2");
			ShootAtEnemy();
			WaitFor("BattleSceneView/BattleUIMenusManager/win_ui", 1800);
			Player.Tap("BattleScene/UI Root/Container/BattleSceneView/BattleUIMenusManager/win_ui");
			const string result = "BattleResultScene/UI Root/Container/";
			WaitFor(result + "BattleResult1SceneView/Container/FirstClearReward/Stage/Box/TreasureBoxView(Clone)/GiftshipIconView(Clone)/Label", 1800);
			Engine.RunFrames(300);
			Player.Tap(result + "BattleResult1SceneView");
			WaitFor(result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Console.WriteLine("== result2"); Console.WriteLine(Screen);
			Player.Tap(result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Player.Tap(result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Tap(result + "SupportUserListSceneView/Container/BtnOk");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Console.WriteLine("== home"); Console.WriteLine(Screen);
			Console.WriteLine(string.Join("\n", Server.Requests.ToArray()));
		}
	}
}
