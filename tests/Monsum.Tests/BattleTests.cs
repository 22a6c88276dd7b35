/*
 * Drives whole battles, both the tutorial one and the first quest stage, entering through the
 * BattleTest helpers and shooting with ShootAtEnemy. Each test then checks what the screen shows
 * against the requests and user state the test server keeps. Some tests edit the first stage's
 * first enemy in the server seed before entering the battle, so that one shot leaves the party
 * fallen and the continue popup opens. That popup then branches: a free continue in the tutorial,
 * a paid one in a quest, or the shop when stones run short.
 */
using System.IO;
using System.Linq;
using App.Define.Battle;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class BattleTests : BattleTest
	{
		const string Result = "BattleResultScene/UI Root/Container/";
		/// <summary>
		/// Prefix of the contents inside the popup, under which the continue, message and menu
		/// views appear.
		/// </summary>
		const string Popup = "PopupView/Container/Contents/";

		/// <summary>
		/// Indexing a JToken returns the child token itself, so writes through this property change
		/// the seed's JSON in place.
		/// </summary>
		JObject Enemy { get { return (JObject)Server.Seed.stages[0]["battle"]["enemy_dynamic_infos"][0]; } }

		[Fact]
		public void TutorialBattleFromStartToResult()
		{
			EnterTutorialBattle();
			// A full party bar, before any damage is taken.
			Assert.Contains(View + "PlayerBar/label [label \"2050/2050\"]", Screen);
			ShootAtEnemy();
			// The path stops at "[sprite", so any digit sprite of a damage number satisfies the
			// wait.
			WaitFor("UnitsUI/quest_enemy(Clone)/damage_label(Clone)/grid/number [sprite");
			// The shot bounces into an ally, whose combo bullets fell the enemy.
			WaitFor(View + "BattleUIMenusManager/win_ui", 1800);
			// The win alone posts nothing; the result request is checked again only after the win
			// screen is tapped.
			Assert.DoesNotContain("POST /api/v1/quest/stages/result.json 200", Server.Requests);
			Player.Tap(View + "BattleUIMenusManager/win_ui");

			// The result is posted; the first screen opens the mission and first clear boxes.
			WaitFor(Result + "BattleResult1SceneView/Container/FirstClearReward/Stage/Box/TreasureBoxView(Clone)/GiftshipIconView(Clone)/Label [label \"×5\"]", 1800);
			Assert.Contains(Result + "BattleResult1SceneView/Container/StageMissionReward/1/Label [label \"Defeat every enemy\"]", Screen);
			Assert.Contains("POST /api/v1/quest/stages/result.json 200", Server.Requests);
			// The seed holds 50 free stones, as the continue tests show, and the first clear box
			// adds the 5 shown as "×5": 50 + 5 = 55.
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
			// The second screen is tapped twice, 300 frames apart, before the support user list is
			// awaited.
			Player.Tap(Result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult2SceneView");

			// The support user, then the first home's login bonus and the home.
			WaitFor(Result + "SupportUserListSceneView/Container/Table/SupportUserRowView/LabelName [label \"Aria\"]");
			Tap(Result + "SupportUserListSceneView/Container/BtnOk");
			WaitFor("LoginBonusSceneView/TapScreen");
			Player.Tap("MainScene/UI Root/Container/LoginBonusSceneView/Container");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			// No row of the battle scene is left once home is shown.
			Assert.DoesNotContain("BattleScene", Screen);
		}
	

		// A player whose tutorial is done starts the first stage from the quest list, alone with the support user Aria.
		void EnterQuestBattle()
		{
			// Without newUser the tutorial counts as done, so registration lands on the home
			// screen behind the news popup closed next.
			Register("Tester");
			Tap("PopupView/Container/BtnClose");
			Tap("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest");
			Tap("MainScene/UI Root/Container/QuestSelectSceneView/Normal/Scroll/Table/1");
			// The support row "00000" is the one named Aria in the comment above.
			EnterStage("1", "00000");
			WaitForTurn(0);
		}

		// The enemy stands the shot and the combo bullets of an ally it may hit, and hits harder than the party can stand:
		// after the first shot the party falls.
		void FallAfterTheFirstShot(string popupTitle)
		{
			ShootAtEnemy();
			WaitFor("PopupView/Container/Title [label \"" + popupTitle + "\"]", 1800);
			// 0/2050 is the whole party's bar emptied by one hit from the strengthened enemy.
			Assert.Contains(View + "PlayerBar/label [label \"0/2050\"]", Screen);
		}

		[Fact]
		public void ShotThatHitsTheEnemyTakesTheDamageRulesHitPoints()
		{
			EnterTutorialBattle();
			// The unit info is read before the shot and its hit_point again after it, so the
			// damage is read from this same object.
			var enemy = MasterController.Instance.unitsController.enemies[0].battleUnitInfo;
			ShootAtEnemy();
			WaitFor("UnitsUI/quest_enemy(Clone)/damage_label(Clone)/grid/number [sprite");
			Engine.RunFrames(60);
			// 300 is taken as the enemy's hit points before the shot.
			int damage = 300 - enemy.hit_point;
			// The rule: attack 100 against defense 20 gives attack + sqrt(3 attack) - sqrt(3 defense) = 109.58, and the
			// swing adds 95 to 104; no critical or back hit from this angle.
			Assert.InRange(damage, 205, 214);
			// Each damage number row gives the character before its last one, one digit per row in
			// screen order; rows for the digits 2, 0 and 9 concatenate to "209", which must equal
			// damage.ToString().
			var digits = Screen.Split('\n').Where(x => x.Contains("quest_enemy(Clone)/damage_label(Clone)/grid/number")).Select(x => x.Substring(x.Length - 2, 1));
			Assert.Equal(damage.ToString(), string.Concat(digits.ToArray()));
			// A hit that leaves the enemy standing sends neither a result nor a continue request.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("result") || x.Contains("continue"));
		}

		[Fact]
		public void FallenPartyInTheTutorialContinuesFree()
		{
			// Hit points and physical attack this high let the enemy survive the shot and then
			// empty the 2050 party bar in one hit.
			Enemy["hit_point"] = 3000;
			Enemy["physical_attack"] = 5000;
			EnterTutorialBattle();
			FallAfterTheFirstShot("ui_battle_tutorial_continue");
			// In the tutorial the close button itself continues the battle, with no stone spent.
			Tap("PopupView/Container/Button/Grid/BtnClose");
			WaitFor(View + "PlayerBar/label [label \"2050/2050\"]");
			// Player 1's turn coming means the battle goes on after the party is restored.
			WaitForTurn(1);
			Assert.Equal(GamePhase.Player, MasterController.Instance.turnsController.gamePhase);
			Assert.DoesNotContain(Server.Requests, x => x.Contains("continue"));
			// The seed's 50 stones are left untouched.
			Assert.Equal(50, Server.User.Amount("free_stone"));
		}

		[Fact]
		public void FallenPartyInAQuestPaysStonesToContinue()
		{
			Enemy["hit_point"] = 3000;
			Enemy["physical_attack"] = 5000;
			EnterQuestBattle();
			FallAfterTheFirstShot("ui_battle_description_continue");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			// The seed's 50 stones are shown as the player's possession.
			WaitFor(Popup + "ContinuePopupView/FreeStone [label \"possession: 50default_item_unit\"]");
			Tap(Popup + "ContinuePopupView/BtnFreeStone");
			WaitFor(Popup + "PopupContentsMessageView/Message [label \"Continue for Magic stone x5?\"]");
			// The continue is posted only after this second confirmation, not when the stone
			// button is tapped.
			Assert.DoesNotContain("POST /api/v1/quest/stages/continue.json 200", Server.Requests);
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(View + "PlayerBar/label [label \"2050/2050\"]");
			Assert.Contains("POST /api/v1/quest/stages/continue.json 200", Server.Requests);
			// The five stones of the message are taken: 50 - 5 = 45.
			Assert.Equal(45, Server.User.Amount("free_stone"));
			WaitForTurn(1);
			Assert.Equal(GamePhase.Player, MasterController.Instance.turnsController.gamePhase);
		}

		[Fact]
		public void ContinueWithoutEnoughStonesLeadsToTheShop()
		{
			Enemy["hit_point"] = 3000;
			Enemy["physical_attack"] = 5000;
			// Three stones are fewer than the five a continue costs, so the stone button comes
			// disabled.
			Server.Seed.user.items.First(x => x.item_key == "free_stone").amount = 3;
			EnterQuestBattle();
			FallAfterTheFirstShot("ui_battle_description_continue");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(Popup + "ContinuePopupView/BtnFreeStone [button] [button disabled]");
			Tap(Popup + "ContinuePopupView/BtnChargeStone");
			WaitFor("PopupView/Container/Title [label \"shop_popup_title_shop\"]");
			Tap("PopupView/Container/Button/Grid/BtnClose");
			Assert.DoesNotContain(Server.Requests, x => x.Contains("continue"));
			// Leaving the shop spends nothing and posts no continue.
			Assert.Equal(3, Server.User.Amount("free_stone"));
		}

		// A finger on the menu button at the top of the battle: the pause menu with the stage and its missions.
		static void OpenPauseMenu()
		{
			// A drag that starts and ends at one point, on the menu button, acts as the touch.
			Player.Drag(new Vector2(320, 568), new Vector2(320, 568), View + "header/top/MenuButton");
			WaitFor("PopupView/Container/Title [label \"phase_paused\"]");
		}

		[Fact]
		public void RetireFromThePauseMenuLeavesTheQuestBattleForHome()
		{
			EnterQuestBattle();
			OpenPauseMenu();
			Assert.Contains(Popup + "MenuPopUp(Clone)/stage_name [label \"Meadow 1 (1/1)\"]", Screen);
			Assert.Contains(Popup + "MenuPopUp(Clone)/mission_grid/mission2/mission_name [label \"Clear within 10 turns\"]", Screen);
			// The negative button of the pause menu retires; the tutorial test shows it disabled
			// there.
			Tap("PopupView/Container/Button/Grid/BtnNegative");
			WaitFor("PopupView/Container/Title [label \"ui_battle_description_retire\"]");
			// The loop runs 5 frames at a time, up to 600, while more than one popup title is on
			// screen, so the retire confirmation is the only popup when its positive button is
			// tapped.
			for (int i = 0; i < 600 && Screen.Split('\n').Count(x => x.StartsWith("PopupView/Container/Title")) > 1; i += 5) Engine.RunFrames(5); // the menu closes
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]", 1800);
			Assert.DoesNotContain("BattleScene", Screen);
			// Retiring posts no result.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("result"));
		}

		[Fact]
		public void TutorialBattleCannotBeRetired()
		{
			EnterTutorialBattle();
			OpenPauseMenu();
			Assert.Contains("PopupView/Container/Button/Grid/BtnNegative [button disabled]", Screen);
		}
	}
}
