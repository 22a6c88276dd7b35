using System.IO;
using System.Linq;
using App.Data.Cache;
using App.View.Tutorial;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	// The tutorials of a new player: the battle's steps, then the home's, where the finger points at a copy of the button
	// to tap, step by step through the missions, the friend gacha, the synthesis and the job change; the step is kept.
	public class TutorialTests : BattleTest
	{
		const string Root = "MainScene/UI Root/Container/";
		const string Tutorial = Root + "UITutorialView/";
		/// <summary>
		/// The copies of the buttons to tap sit here, above a blocker that takes every other tap.
		/// </summary>
		const string Target = Tutorial + "Panel/Container/";
		const string Finger = Tutorial + "PanelFinger/Finger";
		const string Ok = "PopupView/Container/Button/Grid/BtnPositive";
		const string HeaderNews = "GlobalMenuController/Container/GlobalHeader/BtnPanel/BtnNews";

		/// <summary>
		/// Read from the step kept on the device, not from the server.
		/// </summary>
		static TutorialSteps Step { get { return MonsumCache.TutorialCurrentStep; } }

		// A new player whose tutorial battle is done reaches the home, through the day's login bonus: its first explanation opens.
		void StartTutorial()
		{
			// Registration then skips the battle tutorial and goes straight to the login bonus and
			// the home.
			Server.Seed.user.tutorial_battle_complete = true;
			Register("Tester", newUser: true);
			LoginBonus();
			Explanation("msg_intro_04");
		}

		static void LoginBonus()
		{
			WaitFor("LoginBonusSceneView/TapScreen", 1800);
			Player.Tap(Root + "LoginBonusSceneView/Container");
		}

		// The battle tutorial's step `n`, its title and message shown.
		static void BattleStep(string n)
		{
			WaitFor(BattleTutorial + "title [label \"tutorial_battle_title_" + n + "\"]", 1800);
			// Only the message's beginning is matched, so any text after the step's key passes.
			Assert.Contains(BattleTutorial + "message [label \"tutorial_battle_message_" + n, Screen);
		}

		const string BattleTutorial = View + "tutorial/tutorial/";

		// A new player's first battle, step by step as the tutorial asks: a touch, a pull, a turn, the battle skill, a second
		// pull, the special skill and a last touch; then shots until the win, the results and the day's login bonus.
		void TutorialBattle()
		{
			// An enemy that stands the first turns' shots and the combo bullets of the allies they may hit.
			((Newtonsoft.Json.Linq.JObject)Server.Seed.stages[0]["battle"]["enemy_dynamic_infos"][0])["hit_point"] = 500;
			Register("Tester", newUser: true);
			WaitFor(Pull, 3000);
			WaitForTurn(0);
			BattleStep("00");
			Player.Tap(BattleTutorial + "tutorialView/dialog/screen_touch");
			BattleStep("01");
			// The trailing newline matches the node itself, not a path beneath it; on turn 1 the
			// same node is gone, so the battle skill comes before the second pull.
			Assert.Contains(BattleTutorial + "tutorialColliderController/playerPull\n", Screen);
			ShootAtEnemy(BattleTutorial + "tutorialColliderController/playerPull");
			BattleStep("02");
			WaitForTurn(1);
			BattleStep("03");
			Assert.DoesNotContain(BattleTutorial + "tutorialColliderController/playerPull\n", Screen);
			Player.Tap(BattleTutorial + "tutorialColliderController/battleSkill/battle_skill");
			BattleStep("04");
			ShootAtEnemy(BattleTutorial + "tutorialColliderController/playerPull");
			BattleStep("05");
			Player.Tap(BattleTutorial + "tutorialColliderController/specialSkill/special_skill");
			WaitFor(BattleTutorial + "title [label \"tutorial_battle_finish_title\"]");
			Assert.Contains(BattleTutorial + "message [label \"tutorial_battle_finish_message\"]", Screen);
			Player.Tap(BattleTutorial + "tutorialView/dialog/screen_touch");
			// A few frames for the tutorial's views to close before their absence is checked.
			Engine.RunFrames(10);
			Assert.DoesNotContain(BattleTutorial, Screen); // the tutorial's end: the battle goes on as any
			ShootUntilWon();
			WaitFor(Result + "BattleResult1SceneView/Container/FirstClearReward", 1800);
			// The result screens take a tap only after their animation; 300 frames leave room for
			// it.
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult1SceneView");
			WaitFor(Result + "BattleResult2SceneView/Container/RankupInfo");
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult2SceneView");
			// The second result screen is tapped twice before the support list shows.
			Engine.RunFrames(300);
			Player.Tap(Result + "BattleResult2SceneView");
			Tap(Result + "SupportUserListSceneView/Container/BtnOk");
			Assert.True(Server.User.tutorial_battle_complete);
			LoginBonus();
			Explanation("msg_intro_04");
		}

		// An explanation popup of the tutorial, closed with its OK button.
		static void Explanation(string title)
		{
			WaitFor("PopupView/Container/Title [label \"" + title + "\"]");
			Tap(Ok);
		}

		// Taps the button that the finger points at.
		static void TapFinger(string target)
		{
			// The trailing space waits for the copy's own line with its attributes, not for a
			// child such as its label.
			WaitFor(Target + target + " ");
			Assert.Contains(Finger + "\n", Screen);
			Tap(Target + target);
		}

		// Restarts the game: the title, the download step and the home again.
		internal static void Restart()
		{
			Relaunch();
			WaitFor(Root + "HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
		}

		// The news button, the popup's mission button, the tutorial mission's reward, then back home.
		static void Missions()
		{
			TapFinger("BtnHeaderNews");
			TapFinger("BtnMission");
			WaitFor(Target + "MissionRowView/Description [label \"Finish the tutorial\"]");
			TapFinger("MissionRowView/BtnRecieve");
			WaitFor("GiftshipReceivePopupView/Container/Scroll/Table/0/Description [label \"Magic stone x5\"]");
			Tap(Ok);
			TapFinger("BtnBack");
		}

		// The footer's gacha page, the friend gacha and its draw of three, through the animation to the result.
		static void FriendGacha()
		{
			Explanation("msg_intro_06");
			TapFinger("BtnFooterGacha");
			TapFinger("BtnFriendGacha");
			// 600 points before the draw, none left after it; with 300 the server refuses it.
			WaitFor("FriendGachaPopupView/FriendPoint/Label [label \"possession : 600friend_point_unit\"]");
			TapFinger("BtnExecuteFriendGachaOnce");
			var result = Root + "GachaResultSceneView/BtnOK [button]";
			// Up to 1200 frames in steps of 10, tapping the animation each time its prompt shows,
			// until the result's OK button appears.
			for (int i = 0; i < 1200 && !Screen.Contains(result); i += 10)
			{
				if (Screen.Contains(Root + "GachaAnimationSceneView/Panel/TapToScreen\n")) Player.Tap(Root + "GachaAnimationSceneView");
				Engine.RunFrames(10);
			}
			Tap(Root + "GachaResultSceneView/BtnOK");
		}

		// The character page's synthesis: the base, its three materials one by one, the synthesis and its opened skill.
		static void Synthesis()
		{
			Explanation("msg_intro_08");
			TapFinger("BtnFooterCharacter");
			TapFinger("BtnHomeSynthesis");
			TapFinger("CharacterListIconView");
			TapFinger("BtnAddSynthesisMaterial");
			foreach (var job in new[] { "Fig", "Mag", "Mag" })
			{
				// Each material is the next icon the finger shows, checked by its job's label; the
				// frames let the next copy replace the last.
				WaitFor(Target + "CharacterListIconView/Job/Label [label \"" + job + "\"]");
				TapFinger("CharacterListIconView");
				Engine.RunFrames(10);
			}
			TapFinger("BtnSyntesisMaterialSelectOk");
			Explanation("msg_intro_10");
			TapFinger("BtnStartSynthesis");
			WaitFor(Root + "SynthesisResultSceneView/Container/BtnSkip/Label [label \"btn_ok\"]"); // the level up shown
			Tap(Root + "SynthesisResultSceneView/Container/BtnSkip"); // then the potential opens
			WaitFor("PotentialUp/Description [label \"HP +50\"]");
			Explanation("msg_intro_12");
			TapFinger("BtnSynthesisResultOk");
		}

		// The character page's job change of the base to the axe warrior, then the tutorial's last popups.
		static void JobChange()
		{
			Explanation("msg_intro_14");
			TapFinger("BtnFooterCharacter");
			TapFinger("BtnHomeJobChange");
			TapFinger("CharacterListIconView");
			WaitFor("JobSelectionView/JobName [label \"Axe warrior\"]");
			TapFinger("BtnJobSelect");
			TapFinger("BtnJobChangeExecute");
			WaitFor("JobChangeAnimationView/jobname1/Label [label \"Fighter\"]");
			Player.Tap(Root + "JobChangeAnimationSceneView/Container"); // skips the animation
			WaitFor("DialogView/Container/Message [label \"job_change_dialog_result_message\"]");
			Tap("DialogView/Container/Button/Grid/BtnPositive");
			Explanation("msg_intro_16");
			WaitFor("TutorialSpritePopupView/Sprite [sprite tutorial_last_popup_gem_get]");
			Tap(Ok);
			WaitFor("TutorialSpritePopupView/Sprite [sprite tutorial_last_popup_gacha_play]");
			Tap(Ok);
		}

		[Fact]
		public void NewPlayerGoesThroughTheBattleAndTheHomeTutorial()
		{
			TutorialBattle();
			// During the tutorial the header's news button is disabled; after it, the same line
			// loses "disabled".
			Assert.Contains(HeaderNews + " [button] [button disabled]\n", Screen); // the news only through the finger
			Missions();
			Assert.True(Server.User.missions.Single(x => x.mission_key == "mi_tutorial_complete").collected_flag);
			FriendGacha();
			Assert.Equal(0, Server.User.Amount("friend_point"));
			Synthesis();
			Assert.Equal(new[] { 1, 3, 520 }, new[] { Server.User.Character(1).potential_level, Server.User.Character(1).level, Server.User.Character(1).hit_point });
			JobChange();
			// The job change sets the level back to 1 while the HP rises from 520 to 650.
			Assert.Equal(new[] { 1, 650 }, new[] { Server.User.Character(1).level, Server.User.Character(1).hit_point });

			// The tutorial ends with the news, then the finger of the first quest on the home.
			WaitFor("PopupView/Container/Title [label \"news\"]");
			Assert.DoesNotContain(Tutorial, Screen);
			// The kept step stays at the last one once the tutorial is complete.
			Assert.Equal(TutorialSteps.ShowEndPopup, Step);
			Assert.True(MonsumCache.IsTutorialCompleted);
			Tap("PopupView/Container/BtnClose");
			WaitFor(HeaderNews + " [button] [button]\n");
			Assert.Equal(new[] { "z0004_02_v01", "c0135_02_v01", "m0001_01_v01", "z0004_01_v01" }, Server.User.characters.Select(x => x.character_key));
			Assert.Equal(60, Server.User.Amount("free_stone")); // the stage's first clear and the tutorial mission
			// Only POST and PUT requests, from the mission reward on, so registration and the
			// battle's requests are left out.
			Assert.Equal(new[] { "PUT /api/v1/missions/reward_one.json 200", "POST /api/v1/gacha/play/friend_point.json 200",
				"PUT /api/v1/fireball/combine.json 200", "PUT /api/v1/fireball/job_change.json 200" },
				Server.Requests.Where(x => x.StartsWith("P")).SkipWhile(x => !x.Contains("reward_one")));
			Assert.True(Server.User.tutorial_complete);

			// The step kept on the device and the server's flag: after a restart the home opens without the tutorial.
			Restart();
			// Time for a tutorial popup to show if the step had not been kept.
			Engine.RunFrames(120);
			Assert.DoesNotContain(Tutorial, Screen);
			Assert.DoesNotContain("msg_intro", Screen);
		}

		[Fact]
		public void OnlyTheFingersTargetAdvances()
		{
			StartTutorial();
			WaitFor(Target + "BtnHeaderNews [button]");
			// A tap beside the copy must neither advance the step nor open the news.
			Player.Tap(Tutorial + "Panel/TouchBlocker"); // the screen around the target
			Engine.RunFrames(60);
			Assert.Equal(TutorialSteps.ShowMissionDescPopup, Step);
			Assert.DoesNotContain("NewsPopupView", Screen);
			Assert.Contains(Finger + "\n", Screen);

			TapFinger("BtnHeaderNews");
			WaitFor(Target + "BtnMission [button]");
			Assert.Contains("NewsPopupView/Container/Grid/BtnMission [button]", Screen);
			// The step takes the name of the tap just done.
			Assert.Equal(TutorialSteps.TapHeaderNews, Step);
			Assert.DoesNotContain(Target + "BtnHeaderNews", Screen);

			// On the mission screen the device's back key does nothing: only the finger's back button leads home.
			TapFinger("BtnMission");
			TapFinger("MissionRowView/BtnRecieve");
			Tap(Ok);
			WaitFor(Target + "BtnBack [button]");
			// Escape held for two frames stands for the device's back key.
			Input.SetKey(KeyCode.Escape, true);
			Engine.RunFrames(2);
			Input.SetKey(KeyCode.Escape, false);
			Engine.RunFrames(60);
			Assert.Contains(Root + "MissionSceneView\n", Screen);
			// The step is unchanged by the back key.
			Assert.Equal(TutorialSteps.TapReceiveTutorialMissionReward, Step);
			TapFinger("BtnBack");
			WaitFor("PopupView/Container/Title [label \"msg_intro_06\"]");
			Assert.DoesNotContain(Root + "MissionSceneView\n", Screen);
		}

		[Fact]
		public void RestartResumesAtTheSectionOfTheKeptStep()
		{
			StartTutorial();
			Missions();
			WaitFor("PopupView/Container/Title [label \"msg_intro_06\"]");
			Assert.Equal(TutorialSteps.BackFromMission, Step);

			Restart();
			// The restart resumes at the gacha's explanation, not the missions', and the reward is
			// not asked for again.
			Explanation("msg_intro_06");
			TapFinger("BtnFooterGacha");
			WaitFor(Target + "BtnFriendGacha [button]");
			Assert.Equal(TutorialSteps.TapFooterGacha, Step);
			Assert.DoesNotContain("msg_intro_04", Screen);
			Assert.Single(Server.Requests, x => x.Contains("missions/reward_one"));
		}

		[Fact]
		public void FriendGachaRefusedByTheServerKeepsTheStep()
		{
			Server.Seed.user.items.Single(x => x.item_key == "friend_point").amount = 300;
			StartTutorial();
			Missions();
			Explanation("msg_intro_06");
			TapFinger("BtnFooterGacha");
			TapFinger("BtnFriendGacha");
			TapFinger("BtnExecuteFriendGachaOnce");
			WaitFor("PopupContentsMessageView/Message [label \"Not enough Friend point.\"]");
			Assert.Contains("POST /api/v1/gacha/play/friend_point.json 400", Server.Requests);
			// A refused draw keeps the step, the characters and the points as they were.
			Assert.Equal(TutorialSteps.TapFriendGacha, Step);
			Assert.Equal(4, Server.User.characters.Count);
			Assert.Equal(300, Server.User.Amount("friend_point"));
		}
	}

	// The settings menu of the home's footer: the sound and notification settings kept on the device, and the links.
	public class SettingsTests : GameTest
	{
		const string Menu = "MainScene/UI Root/Container/HomeSceneView/Container/Setting/Menu/Grid/";
		const string Settings = "MainScene/UI Root/Container/GameSettingSceneView/Container/";
		const string Terms = "MainScene/UI Root/Container/ImportantTermSceneView/Container/Scroll/ScrollView/Table/";

		// The home (its news closed), then the footer's setting page.
		static void OpenSettingMenu()
		{
			Tap("PopupView/Container/BtnClose");
			Tap("GlobalMenuController/Container/GlobalFooter/BtnSetting");
			WaitFor(Menu + "BtnSetting [button]");
		}

		// Taps a button `times` times, a little apart (the buttons take one tap in 0.05 s).
		static void Press(string path, int times = 1)
		{
			for (int i = 0; i < times; i++)
			{
				Tap(path);
				Engine.RunFrames(5);
			}
		}

		/// <summary>
		/// The expected screen line of a setting button. For example, ("BGM/BtnDown", false, false)
		/// gives "…BGM/BtnDown [button] [button disabled] [sprite btn_filter_off]".
		/// </summary>
		static string Button(string path, bool enabled, bool on) { return Settings + path + " [button] [button" + (enabled ? "" : " disabled") + "] [sprite btn_filter_" + (on ? "on" : "off") + "]"; }

		[Fact]
		public void SoundAndNotificationSettingsComeBackAfterARestart()
		{
			Register("Tester");
			OpenSettingMenu();
			Tap(Menu + "BtnSetting");
			WaitFor(Button("BGM/BtnDown", true, true));
			Assert.Contains(Button("StaminaFull/BtnOn", false, true), Screen); // on, as a new player
			Press(Settings + "BGM/BtnDown", 3); // 3 to 0
			Press(Settings + "SE/BtnUp", 2); // 4 to 5, where it stops
			Press(Settings + "StaminaFull/BtnOff");
			WaitFor(Button("StaminaFull/BtnOn", true, false));
			// At 0 the down button and at 5 the up button are disabled.
			Assert.Contains(Button("BGM/BtnDown", false, false), Screen);
			Assert.Contains(Button("SE/BtnUp", false, false), Screen);
			// Untouched: its off button is still enabled, so the quest event setting is on.
			Assert.Contains(Button("QuestEvent/BtnOff", true, false), Screen);
			Assert.Equal(0, PlayerPrefs.GetInt("BgmVolumeLevel"));
			Assert.Equal(5, PlayerPrefs.GetInt("SEVolumeLevel"));
			Assert.False(MonsumCache.StaminaNotificationFlag);
			Assert.Equal(0, App.Common.Singleton<App.Manager.SoundManager>.Instance.BGMVolumeLevel);

			TutorialTests.Restart();
			Assert.Equal(0, App.Common.Singleton<App.Manager.SoundManager>.Instance.BGMVolumeLevel);
			Assert.Equal(5, App.Common.Singleton<App.Manager.SoundManager>.Instance.SEVolumeLevel);
			OpenSettingMenu();
			Tap(Menu + "BtnSetting");
			// After the restart the chosen off button shows as disabled and lit, the current
			// choice.
			WaitFor(Button("StaminaFull/BtnOff", false, true));
			Assert.Contains(Button("BGM/BtnDown", false, false), Screen);
			Assert.Contains(Button("BGM/BtnUp", true, true), Screen);
			Assert.Contains(Button("SE/BtnUp", false, false), Screen);
			Assert.Contains(Button("QuestEvent/BtnOn", false, true), Screen);
		}

		[Fact]
		public void HelpAndTermsOpenTheirPages()
		{
			Register("Tester");
			OpenSettingMenu();
			Press(Menu + "BtnHelp");
			Assert.Equal(new[] { "http://game.example/help.html" }, Application.OpenedUrls);
			Tap(Menu + "BtnImportantMatter");
			Press(Terms + "BtnContact");
			Press(Terms + "BtnBackup");
			Assert.Equal("http://game.example/webview/backup.html?client_code=" + Server.User.client_code + "&webview=no", Application.OpenedUrls.Last());
			Engine.RunFrames(60); // the buttons take one tap a second
			Tap(Terms + "BtnTermsOfUse");
			WaitFor("PopupView/Container/Title [label \"terms_of_use\"]");
			// The terms open in the popup's web view, so they add nothing to the opened URLs and
			// the count stays 3.
			Assert.StartsWith("http://www.game-portal.example/webview/agreement.html?times=",
				GameObject.Find("PopupView/Container/WebView/WebViewObject").GetComponent<WebViewObject>().Url);
			Assert.Equal(3, Application.OpenedUrls.Count);
			Assert.Contains("http://www.game-portal.example/help.html", Application.OpenedUrls);
		}
	}
}
