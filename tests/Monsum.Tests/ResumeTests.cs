using System.IO;
using System.Linq;
using App.Data.Cache;
using App.Define.Battle;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class ResumeTests : BattleTest
	{
		const string Home = "MainScene/UI Root/Container/HomeSceneView/Container/";

		/// <summary>
		/// The boss bar's slider value, from 0 to 1.
		/// </summary>
		static float BossBar { get { return GameObject.Find(View + "BossBar/slider").GetComponent<UISlider>().value; } }
		/// <summary>
		/// The first screen line holding the party bar's label.
		/// </summary>
		static string PlayerBar { get { return Screen.Split('\n').First(x => x.Contains(View + "PlayerBar/label")); } }

		// A quest battle from the home; the first player shoots at the boss, the second player's turn begins (the game
		// saves the battle then), and the app stops.
		void PlayAShotAndStop(bool midShot = false)
		{
			Register("Tester");
			Tap("PopupView/Container/BtnClose");
			Tap(Home + "MyPage/Menu/BtnQuest");
			Tap("MainScene/UI Root/Container/QuestSelectSceneView/Normal/Scroll/Table/1");
			EnterStage("1", "00000");
			WaitForTurn(0);
			ShootAtEnemy();
			// With midShot the app stops while the shot flies, before turn 1 begins and the battle
			// is saved.
			if (!midShot) WaitForTurn(1);
		}

		// The app starts again: the notice, the title, the download screen, whose tap asks whether to go back to the battle.
		void Restart()
		{
			Relaunch();
			WaitFor("PopupView/Container/Contents/PopupContentsMessageView/Message [label \"msgBox_confirm_battle_resume_content\"]");
		}

		[Fact]
		public void StoppedBattleResumesWithTheSavedHitPointsAndTurn()
		{
			// An enemy that stands the shot and the combo bullets of an ally it may hit.
			((Newtonsoft.Json.Linq.JObject)Server.Seed.stages[0]["battle"]["enemy_dynamic_infos"][0])["hit_point"] = 3000;
			PlayAShotAndStop();
			int hp = Master.unitsController.enemies[0].battleUnitInfo.hit_point;
			float bar = BossBar;
			string party = PlayerBar;
			// The shot hurt the enemy but left it standing.
			Assert.InRange(hp, 1, 2999);
			// The bar is the share of hit points left, to 3 places: 2790 hit points give 0.93.
			Assert.Equal(hp / 3000f, bar, 3);
			Restart();
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(Pull, 3000);
			WaitForTurn(1);
			Assert.Equal(bar, BossBar);
			Assert.Equal(party, PlayerBar);
			Assert.Equal(hp, Master.unitsController.enemies[0].battleUnitInfo.hit_point);
			Assert.Equal(GamePhase.Player, Master.turnsController.gamePhase);
			// The battle goes on from the save: no second preparation, no second stamina cost.
			Assert.Single(Server.Requests, x => x.Contains("/quest/stages/preparation"));
			// 30 - 5 = 25: the stage's cost was paid once.
			Assert.Equal(25, Server.User.current_stamina);
		}

		[Fact]
		public void AppStoppedWhileAShotFliesReplaysTheShotOnResume()
		{
			// An enemy that stands the shot and the combo bullets of an ally it may hit.
			((Newtonsoft.Json.Linq.JObject)Server.Seed.stages[0]["battle"]["enemy_dynamic_infos"][0])["hit_point"] = 3000;
			PlayAShotAndStop(midShot: true);
			// Two frames in, the shot has not hit yet: the enemy still has 3000.
			Engine.RunFrames(2);
			Assert.Equal(3000, Master.unitsController.enemies[0].battleUnitInfo.hit_point);
			Restart();
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(Pull, 3000);
			WaitForTurn(1);
			// On resume the shot replays and its hit lands.
			Assert.InRange(Master.unitsController.enemies[0].battleUnitInfo.hit_point, 1, 2999);
			Assert.InRange(BossBar, 0.01f, 0.99f);
			Assert.Equal(GamePhase.Player, Master.turnsController.gamePhase);
		}

		[Fact]
		public void DecliningToResumeDropsTheSaveAndGoesHome()
		{
			PlayAShotAndStop();
			Restart();
			// The save exists before the player answers.
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "StageInfoRunTimeData")));
			Tap("PopupView/Container/Button/Grid/BtnNegative");
			WaitFor(Home + "MyPage/Menu/BtnQuest [button]");
			Assert.DoesNotContain("BattleScene", Screen);
			Assert.False(MonsumCache.ReturnBattleFlag);
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "StageInfoRunTimeData")));
			// Declining sends neither a result nor a retire.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("result") || x.Contains("retire"));
			Assert.Equal(25, Server.User.current_stamina);
		}
	}
}
