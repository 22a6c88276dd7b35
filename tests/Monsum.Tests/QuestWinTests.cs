using System.Linq;
using App.Define.Battle;
using App.Data.Cache;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class QuestWinTests : BattleTest
	{
		// From the home, the first stage with the support user of row `support`, shot at until the enemy falls, then the win.
		void WinFirstStage(string support)
		{
			Tap(Main + "HomeSceneView/Container/MyPage/Menu/BtnQuest");
			Tap(Main + "QuestSelectSceneView/Normal/Scroll/Table/1");
			WinStage("1", support);
		}

		[Fact]
		public void QuestStageWonFromHomeIsClearedWithItsRewards()
		{
			Server.Seed.user.exp = 70; // the stage's 30 raise the rank to 2
			Register();
			Tap("PopupView/Container/BtnClose");
			WinFirstStage("00002");

			// The first clear box, then the stage's experience and its drops.
			WaitFor(Result + "BattleResult1SceneView/Container/FirstClearReward/Stage/Box/TreasureBoxView(Clone)/GiftshipIconView(Clone)/Label [label \"×5\"]");
			Assert.Contains("POST /api/v1/quest/stages/result.json 200", Server.Requests);
			Assert.Equal(new[] { "quest_normal_10001_1" }, Server.User.cleared_stages);
			Assert.Equal(58, Server.User.Amount("free_stone")); // the first clear's 5 and the rank-up gift's 3
			// The seeded 30 bronze medals plus 2.
			Assert.Equal(32, Server.User.Amount("medal_bronze"));
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult1SceneView");
			WaitFor(Result + "BattleResult2SceneView/Container/RankupInfo/Exp/Label [label \"30\"]");
			// 70 + 30 = 100 experience, rank 2.
			Assert.Equal(new[] { 100, 2 }, new[] { Server.User.exp, Server.User.rank });
			WaitFor("PopupView/Container/Contents/RankupPopupView/Message [label \"Rank-up gift: Magic stone x3\"]");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			Engine.RunFrames(300);
			WaitFor(Result + "BattleResult2SceneView/Container/Reward/Scroll/Table/000/GiftshipIconView(Clone)/Label [label \"×2\"]");
			Player.Tap(Result + "BattleResult2SceneView");
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult2SceneView");

			// The support user is no friend yet: a friend request goes to her.
			var row = Result + "SupportUserListSceneView/Container/Table/SupportUserRowView/";
			WaitFor(row + "LabelName [label \"Cleo\"]");
			Tap(row + "BtnRequest");
			WaitFor("PopupView/Container/Title [label \"friend_request\"]");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			Tap("PopupView/Container/Button/Grid/BtnClose");
			WaitFor(row + "BtnRequest/Label [label \"friend_requested\"]");
			Assert.Equal(new[] { 103 }, Server.User.sent_request_ids);

			// Home, the quest's stages: the stage shows as cleared.
			Tap(Result + "SupportUserListSceneView/Container/BtnOk");
			Tap(Main + "HomeSceneView/Container/MyPage/Menu/BtnQuest");
			Tap(Main + "QuestSelectSceneView/Normal/Scroll/Table/1");
			WaitFor(Main + "StageSelectSceneView/Container/Scroll/Table/1/Stage/Status [sprite status_clear]");
			// The quest list asks for states.json on each visit: once before the battle, once
			// after.
			Assert.Equal(2, Server.Requests.Count(x => x == "GET /api/v1/quest/states.json 200"));
		}

		[Fact]
		public void SecondClearGivesNoFirstClearReward()
		{
			// The stage counts as cleared before the battle, so this win is its second clear.
			Server.Seed.user.cleared_stages.Add("quest_normal_10001_1");
			Register();
			Tap("PopupView/Container/BtnClose");
			WinFirstStage("00000");
			// The first clear box stands open and empty, marked achieved.
			WaitFor(Result + "BattleResult1SceneView/Container/FirstClearReward/Stage/Box/TreasureBoxView(Clone)/Open [sprite box_open_gold]");
			Assert.Contains("FirstClearReward/Stage/Box/TreasureBoxView(Clone)/Achieved", Screen);
			Assert.DoesNotContain("FirstClearReward/Stage/Box/TreasureBoxView(Clone)/GiftshipIconView", Screen);
			Assert.Contains("POST /api/v1/quest/stages/result.json 200", Server.Requests);
			Assert.Equal(new[] { "quest_normal_10001_1" }, Server.User.cleared_stages);
			// Stones stay at the seeded 50: no first clear reward.
			Assert.Equal(50, Server.User.Amount("free_stone"));
			// Only this clear's 30 experience.
			Assert.Equal(30, Server.User.exp);
		}
	}
}
