/*
 * Drives a new player's quest flows through the UI and checks the screen, the server's request
 * log, its user record and client caches. The flows are solo play from the stage list through
 * support and preparation into battle, refusals for too little stamina, too small a deck or
 * stamina spent on the server, multi-play rooms, the lobby search and the invite link. The first
 * stage costs 5 stamina out of a starting 30, and the stamina assertions follow that.
 */
using System.Linq;
using App.Data.Cache;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class QuestTests : GameTest
	{
		const string Menu = "MainScene/UI Root/Container/MultiPlaySelectMenuView/Panel/MultiMenu/";
		const string Support = "StagePreparationScene/UI Root/Container/SupportUserSelectSceneView/Container/Scroll/Table/";
		const string Prep = "StagePreparationScene/UI Root/Container/StagePreparationSceneView/";
		const string Popup = "PopupView/Container/Contents/";

		// From the home: the quest list, the quest's stages, a tap on the first stage.
		void OpenFirstStage()
		{
			Tap("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest");
			WaitFor("QuestSelectSceneView/Normal/Scroll/Table/1/LabelName [label \"Green meadow\"]");
			Tap("MainScene/UI Root/Container/QuestSelectSceneView/Normal/Scroll/Table/1");
			WaitFor("StageSelectSceneView/Container/Scroll/Table/1/Stage/LabelStamina [label \"stamina:[ffffff]5[-]\"]");
			Tap("MainScene/UI Root/Container/StageSelectSceneView/Container/Scroll/Table/1");
		}

		// A new player plays the first stage alone with the support user Aria: the stage preparation screen.
		void OpenPreparation()
		{
			Register();
			OpenFirstStage();
			Tap(Menu + "Host/BtnSolo");
			WaitFor(Support + "00000/UserName [label \"Aria\"]");
			Tap(Support + "00000");
			WaitFor(Prep + "Panel/BtnPreparation/LabelStamina [label \"use_stamina      [ffffff]5[-]\"]");
			// Lets 120 frames pass so a late error popup has time to show before checking that no
			// login bonus error appeared.
			Engine.RunFrames(120);
			Assert.DoesNotContain("quest_login_bonus_error_end", Screen);
		}

		[Fact]
		public void PlayerPicksStageSupportAndDeckThenTheBattleSceneLoads()
		{
			OpenPreparation();
			Tap(Prep + "Panel/BtnPreparation");
			// The leading newline anchors the match to the start of a Screen line, so only a path
			// rooted at BattleScene counts, not one that merely contains the name.
			WaitFor("\nBattleScene/UI Root/Container/BattleSceneView");
			Assert.DoesNotContain("StagePreparationScene", Screen);
			Assert.Contains("\nBattleScene/UI Root", Screen);
			// Assert.Equal compares in order: states, support users, then a single preparation
			// POST, each answered 200; requests outside /quest/ are filtered out first.
			Assert.Equal(new[] { "GET /api/v1/quest/states.json 200", "GET /api/v1/quest/support_users.json 200", "POST /api/v2/quest/stages/preparation.json 200" },
				Server.Requests.Where(x => x.Contains("/quest/")));
			// The stage takes 5 of the starting 30 stamina, so 30 - 5 = 25 both on the server and
			// in the client's cached header.
			Assert.Equal(25, Server.User.current_stamina);
			Assert.Equal(25, MonsumCache.DynamicData.header_info.current_stamina);
			var battle = MasterController.Instance.preparationResponse;
			Assert.Equal("Meadow 1", battle.stage_name);
			// The deck's character ids must come first in the battle list, in deck order, and the
			// support user's character comes last.
			Assert.Equal(Server.User.decks[0].user_character_info_ids, battle.battle_character_infos.Take(3).Select(x => x.user_character_info.id));
			Assert.Equal("Aria", battle.battle_character_infos.Last().user_name);
			Assert.NotNull(Resources.Load<TextAsset>("Json/Stages/" + battle.map_json));
		}

		[Fact]
		public void TooLittleStaminaShowsTheRecoveryPopupAndPreparesNothing()
		{
			// 4 is below the stage's cost of 5, so tapping the stage opens the recovery popup
			// instead of the play menu.
			Server.Seed.user.current_stamina = 4;
			Register();
			OpenFirstStage();
			WaitFor(Popup + "StaminaRecoveryView/Description [label \"popup_message_not_enough_stamina\"]");
			Assert.Contains(Popup + "StaminaRecoveryView/Stamina [label \"current_stamina: 4\"]", Screen);
			Assert.DoesNotContain("MultiPlaySelectMenuView", Screen);
			// Neither the support list nor preparation was requested, so the server keeps the 4.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("support_users") || x.Contains("preparation"));
			Assert.Equal(4, Server.User.current_stamina);
		}

		[Fact]
		public void ADeckOfFewerThanThreeIsRefusedBeforeAnyRequest()
		{
			OpenPreparation();
			// Pages right to another deck; the Page1 sprite turning on shows the page changed
			// before the start button is tapped.
			Tap(Prep + "Deck/Control/BtnRight");
			WaitFor(Prep + "Deck/Control/PagerContainer/Grid/Page1 [sprite pager_on]");
			Tap(Prep + "Panel/BtnPreparation");
			// The client refuses on its own: no preparation request goes out and stamina stays at
			// 30.
			WaitFor(Popup + "PopupContentsMessageView/Message [label \"multi_play_popup_message_preparation_notice\"]");
			Assert.Contains(Prep + "Panel/BtnPreparation", Screen);
			Assert.DoesNotContain(Server.Requests, x => x.Contains("preparation"));
			Assert.Equal(30, Server.User.current_stamina);
		}

		[Fact]
		public void StaminaSpentElsewhereMakesTheServerRefuseAndTheGameGoesHome()
		{
			OpenPreparation();
			// Stamina is cut on the server only after the client has shown the preparation screen,
			// so the client lets the tap through and the server answers 400.
			Server.User.current_stamina = 2;
			Tap(Prep + "Panel/BtnPreparation");
			WaitFor(Popup + "PopupContentsMessageView/Message [label \"Not enough stamina.\"]");
			// Confirming the error popup leads home rather than back to preparation.
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Assert.DoesNotContain("BattleScene", Screen);
			Assert.Contains("POST /api/v2/quest/stages/preparation.json 400", Server.Requests);
			Assert.Equal(2, Server.User.current_stamina);
		}

		[Fact]
		public void MultiPlayHostOpensARoomOfItsOwnAndCannotStartAlone()
		{
			Register();
			OpenFirstStage();
			Tap(Menu + "Host/BtnMulti");
			// The secret-code button opens a private room hosted by this client.
			Tap(Prep + "Panel/Multi/BtnSecretCode");
			var room = "StagePreparationScene/UI Root/Container/StagePreparationMultiRoomSceneView/";
			WaitFor(room + "Grid/StagePreparationMultiPlayerRowView/Container/PlayerName [label \"Tester\"]");
			Assert.Contains(room + "StageNameTitle/Name [label \"Meadow 1\"]", Screen);
			// The start button stays disabled while the host is the room's only player.
			Assert.Contains(room + "BtnGrid/BtnGo [button disabled]", Screen);
			Assert.True(PhotonNetwork.isMasterClient);
			Assert.Equal(1, PhotonNetwork.room.playerCount);
			// Opening a room costs nothing: no preparation request, and stamina is still 30.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("preparation"));
			Assert.Equal(30, Server.User.current_stamina);
			// The host leaves its room and opens another: the game connects again.
			Tap(room + "BtnGrid/BtnCancel");
			Tap(Prep + "Panel/Multi/BtnSecretCode");
			WaitFor(room + "Grid/StagePreparationMultiPlayerRowView/Container/PlayerName [label \"Tester\"]");
			Assert.True(PhotonNetwork.isMasterClient);
		}

		[Fact]
		public void HomeMultiButtonSearchesTheLobbyAndFindsNoRoom()
		{
			Register();
			Tap("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnMulti");
			Tap(Menu + "Guest/BtnRoomSearch");
			WaitFor("StagePreparationMultiRoomSelectSceneView/LabelRoomEmpty [label \"multi_play_lobby_message_free_room_empty\"]");
			// The room search joins the Photon lobby and finds no room, without any quest request.
			Assert.True(PhotonNetwork.insideLobby);
			Assert.DoesNotContain(Server.Requests, x => x.Contains("/quest/"));
		}

		[Fact]
		public void LineInviteCarriesTheRoomsUrl()
		{
			Register();
			Tap("PopupView/Container/BtnClose"); // the news of the first visit
			OpenFirstStage();
			Tap(Menu + "Host/BtnMulti");
			Tap(Prep + "Panel/Multi/BtnLine");
			WaitFor("PopupView/Container/Title [label \"multi_play_line_check_main_title\"]");
			Tap("PopupView/Container/Button/Grid/BtnPositive"); // btn_open_line
			// Polls in steps of 10 frames, up to 600, until the app opens a URL; Single then fails
			// if none or several were opened.
			for (int i = 0; i < 600 && Application.OpenedUrls.Count == 0; i += 10) Engine.RunFrames(10);
			var url = Application.OpenedUrls.Single();
			Assert.StartsWith("http://line.me/R/msg/text/?", url);
			// Takes everything after the first '?' and unescapes it into the message text.
			var message = WWW.UnEscapeURL(url.Substring(url.IndexOf('?') + 1));
			// The message names the quest and the stage, then a link with a 32-character
			// hexadecimal key and the user's search number, and it ends with a newline.
			Assert.Matches(@"^Let's play Green meadow: Meadow 1 together! http://game\.example/multi/\?lk=[0-9a-f]{32}&sn=" + Server.User.search_number + "\n", message);
		}
	}
}
