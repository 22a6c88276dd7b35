using System;
using System.IO;
using System.Linq;
using App.Define.Battle;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class BattleTests : GameTest
	{
		const string View = "BattleScene/UI Root/Container/BattleSceneView/";
		const string Pull = View + "pull_touch";
		const string Result = "BattleResultScene/UI Root/Container/";
		const string Popup = "PopupView/Container/Contents/";

		JObject Enemy { get { return (JObject)Server.Seed.stages[0]["battle"]["enemy_dynamic_infos"][0]; } }

		// A new player whose tutorial battle is not done goes from the download screen into the tutorial battle.
		void EnterTutorialBattle()
		{
			Server.Seed.user.tutorial_battle_complete = false;
			Register("Tester");
			// The characters' pictures that the download step keeps (asset bundles are not served here).
			var dir = Path.Combine(Application.persistentDataPath, "downloaded/character");
			Directory.CreateDirectory(dir);
			foreach (var family in new[] { "z0004", "c0135", "m0001" }) File.WriteAllBytes(Path.Combine(dir, family), new byte[1]);
			WaitFor(Pull, 3000);
			WaitForTurn(0);
		}

		// Runs frames until the battle waits for the player `active` to be pulled.
		static void WaitForTurn(int active)
		{
			var m = MasterController.Instance;
			for (int i = 0; i < 300 && !(m.turnsController.gamePhase == GamePhase.Player && m.unitsController.battleIdActivePlayer == active
				&& !m.turnsController.StartActionPlayer && m.turnsController.isInButtle); i++) Engine.RunFrames(10);
			Engine.RunFrames(60);
		}

		// The active player is pulled back, away from the enemy, and let go: it flies at the enemy.
		static void ShootAtEnemy()
		{
			var m = MasterController.Instance;
			var from = m.unitsController.GetActivePlayer().transform.position;
			var to = m.unitsController.enemies[0].transform.position;
			var aim = new Vector2(to.x - from.x, to.z - from.z).normalized * 90f;
			Player.Drag(new Vector2(320, 568), new Vector2(320, 568) - aim, Pull);
		}

		[Fact]
		public void TutorialBattleFromStartToResult()
		{
			EnterTutorialBattle();
			Assert.Contains(View + "PlayerBar/label [label \"2050/2050\"]", Screen);
			ShootAtEnemy();
			WaitFor("UnitsUI/quest_enemy(Clone)/damage_label(Clone)/grid/number [sprite");
			WaitForTurn(1);
			ShootAtEnemy();
			WaitFor(View + "BattleUIMenusManager/win_ui", 1800);
			Assert.DoesNotContain("POST /api/v1/quest/stages/result.json 200", Server.Requests);
			Player.Tap(View + "BattleUIMenusManager/win_ui");

			// The result is posted; the first screen opens the mission and first clear boxes.
			WaitFor(Result + "BattleResult1SceneView/Container/FirstClearReward/Stage/Box/TreasureBoxView(Clone)/GiftshipIconView(Clone)/Label [label \"×5\"]", 1800);
			Assert.Contains(Result + "BattleResult1SceneView/Container/StageMissionReward/1/Label [label \"Defeat every enemy\"]", Screen);
			Assert.Contains("POST /api/v1/quest/stages/result.json 200", Server.Requests);
			Assert.True(Server.User.tutorial_battle_complete);
			Assert.Equal(new[] { "quest_normal_10001_1" }, Server.User.cleared_stages);
			Assert.Equal(55, Server.User.Amount("free_stone"));
			Assert.Equal(32, Server.User.Amount("medal_bronze"));
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult1SceneView");

			// The second: the stage's experience and its drops.
			WaitFor(Result + "BattleResult2SceneView/Container/RankupInfo/Exp/Label [label \"30\"]");
			Assert.Contains(Result + "BattleResult2SceneView/Container/StageName/Label [label \"Meadow 1\"]", Screen);
			Assert.Equal(30, Server.User.exp);
			Engine.RunFrames(300);
			WaitFor(Result + "BattleResult2SceneView/Container/Reward/Scroll/Table/000/GiftshipIconView(Clone)/Label [label \"×2\"]");
			Player.Tap(Result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult2SceneView");

			// The support user, then home.
			WaitFor(Result + "SupportUserListSceneView/Container/Table/SupportUserRowView/LabelName [label \"Aria\"]");
			Tap(Result + "SupportUserListSceneView/Container/BtnOk");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Assert.DoesNotContain("BattleScene", Screen);
		}
	}
}
