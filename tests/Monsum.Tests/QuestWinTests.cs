using System.Linq;
using App.Define.Battle;
using App.Data.Cache;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class QuestWinTests : GameTest
	{
		const string Main = "MainScene/UI Root/Container/";
		const string View = "BattleScene/UI Root/Container/BattleSceneView/";
		const string Pull = View + "pull_touch";
		const string Result = "BattleResultScene/UI Root/Container/";

		// A program starts with no popup open and no support users cached; a test before this one may have left them.
		public QuestWinTests()
		{
			typeof(App.Manager.PopupManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			MonsumCache.CacheSupportUsers = null;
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

		// From the home, the first stage alone with the support user Aria, shot at until the enemy falls.
		void WinFirstStage()
		{
			Tap(Main + "HomeSceneView/Container/MyPage/Menu/BtnQuest");
			Tap(Main + "QuestSelectSceneView/Normal/Scroll/Table/1");
			Tap(Main + "StageSelectSceneView/Container/Scroll/Table/1");
			Tap(Main + "MultiPlaySelectMenuView/Panel/MultiMenu/Host/BtnSolo");
			Tap("StagePreparationScene/UI Root/Container/SupportUserSelectSceneView/Container/Scroll/Table/00000");
			Tap("StagePreparationScene/UI Root/Container/StagePreparationSceneView/Panel/BtnPreparation");
			WaitFor(Pull, 3000);
			var units = MasterController.Instance.unitsController;
			for (int turn = 0; turn < 8 && units.enemies.Count > 0; turn++)
			{
				WaitForTurn(units.battleIdActivePlayer);
				if (units.enemies.Count > 0) ShootAtEnemy();
			}
			WaitFor(View + "BattleUIMenusManager/win_ui", 1800);
			Player.Tap(View + "BattleUIMenusManager/win_ui");
		}

		[Fact]
		public void QuestStageWonFromHomeIsClearedWithItsRewards()
		{
			Register();
			Tap("PopupView/Container/BtnClose");
			LayCharacterBundles();
			WinFirstStage();
			WaitFor(Result + "BattleResult1SceneView/Container/FirstClearReward/Stage/Box/TreasureBoxView(Clone)/GiftshipIconView(Clone)/Label [label \"×5\"]", 1800);
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult1SceneView");
			WaitFor(Result + "BattleResult2SceneView/Container/RankupInfo/Exp/Label [label \"30\"]");
			Engine.RunFrames(300);
			WaitFor(Result + "BattleResult2SceneView/Container/Reward/Scroll/Table/000/GiftshipIconView(Clone)/Label [label \"×2\"]");
			Player.Tap(Result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult2SceneView");
			WaitFor(Result + "SupportUserListSceneView/Container/Table/SupportUserRowView/LabelName [label \"Aria\"]");
			System.Console.WriteLine("=====SUPPORT\n" + Screen);
			Tap(Result + "SupportUserListSceneView/Container/BtnOk");
			WaitFor(Main + "HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Tap(Main + "HomeSceneView/Container/MyPage/Menu/BtnQuest");
			Tap(Main + "QuestSelectSceneView/Normal/Scroll/Table/1");
			WaitFor("StageSelectSceneView/Container/Scroll/Table/1/Stage/LabelStamina");
			Engine.RunFrames(60);
			System.Console.WriteLine("=====STAGES\n" + Screen);
		}
	}
}
