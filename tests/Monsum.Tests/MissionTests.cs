/*
 * Tests the mission list reached from the home's news popup: receiving one reward, receiving all
 * on a tab, opening a mission's detail, a reward already taken elsewhere, and a full character
 * box. OpenMissions registers, closes the arrival news and opens the normal tab. Mission finds the
 * server's record by key, so each test can check the user state next to the screen and the
 * recorded requests.
 */
using System.Linq;
using Xunit;

namespace Monsum.Tests
{
	public class MissionTests : GameTest
	{
		const string View = "MainScene/UI Root/Container/MissionSceneView/";
		/// <summary>
		/// Rows are children named by index, so Row + "0" is the top of the list.
		/// </summary>
		const string Row = View + "Normal/Scroll/Table/";
		const string Popup = "PopupView/Container/";

		// A new player at home closes the news, taps the header's news button, then its mission button.
		void OpenMissions()
		{
			Register("Tester");
			Tap(Popup + "BtnClose");
			Tap("GlobalMenuController/Container/GlobalHeader/BtnPanel/BtnNews");
			Tap("NewsPopupView/Container/Grid/BtnMission");
			// The tutorial mission is listed first, and it is already finished because Register
			// marks the tutorial complete.
			WaitFor(Row + "0/Description [label \"Finish the tutorial\"]");
		}

		/// <summary>
		/// Single throws unless exactly one mission has the key.
		/// </summary>
		Monsum.GameServer.UserMissionInfo Mission(string key) { return Server.User.missions.Single(x => x.mission_key == key); }

		[Fact]
		public void PlayerReceivesAFinishedMissionsRewardFromHome()
		{
			OpenMissions();
			Assert.Contains(Row + "1/Description [label \"Clear a stage\"]", Screen);
			// The stage-clear mission is listed but not finished, so its row has no receive
			// button.
			Assert.DoesNotContain(Row + "1/BtnRecieve", Screen);
			Tap(Row + "0/BtnRecieve");
			WaitFor("GiftshipReceivePopupView/Container/Scroll/Table/0/Description [label \"Magic stone x5\"]");
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Row + "0/Description [label \"Clear a stage\"]");
			// The seeded 50 plus the five stones gives 55, both in the header and on the server.
			Assert.Contains("GlobalHeader/FreeStone/Label [label \"55\"]", Screen);
			Assert.True(Mission("mi_tutorial_complete").collected_flag);
			Assert.Equal(55, Server.User.Amount("free_stone"));
			Assert.Contains("GET /api/v1/missions/user_mission_infos.json 200", Server.Requests);
		}

		[Fact]
		public void ReceiveAllTakesOnlyTheFinishedMissionsOfTheTab()
		{
			OpenMissions();
			// Receive all works on the open normal tab only, so the daily login mission is left
			// uncollected.
			Tap(View + "Control/BtnRecieveAll");
			WaitFor("GiftshipReceivePopupView/Container/Scroll/Table/0/Description [label \"Magic stone x5\"]");
			Assert.DoesNotContain("GiftshipReceivePopupView/Container/Scroll/Table/1", Screen);
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Row + "0/Description [label \"Clear a stage\"]");
			// With no finished mission left on the tab, the receive-all button is gone.
			Assert.DoesNotContain(View + "Control/BtnRecieveAll", Screen);
			Assert.True(Mission("mi_tutorial_complete").collected_flag);
			Assert.False(Mission("mission_first_clear").collected_flag);
			Assert.False(Mission("mission_daily_login").collected_flag);
			Assert.Equal(600, Server.User.Amount("friend_point"));
			Assert.Contains("PUT /api/v1/missions/reward_bulk.json 200", Server.Requests);
		}

		[Fact]
		public void OpeningAMissionShowsItsDetailAndMarksItSeen()
		{
			OpenMissions();
			// A new mission shows the r_new sprite; opening it posts opened, clears new_flag on
			// the server, and leaves an empty sprite name after the detail closes.
			Assert.Contains(Row + "1/Status [sprite r_new]", Screen);
			Tap(Row + "1");
			WaitFor("MissionDetailPopupView/Description [label \"Clear Meadow 1.\"]");
			Assert.Contains(Popup + "Title [label \"Clear a stage\"]", Screen);
			Assert.Contains("POST /api/v1/missions/opened.json 200", Server.Requests);
			Assert.False(Mission("mission_first_clear").new_flag);
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Row + "1/Status [sprite ]");
		}

		[Fact]
		public void RewardAlreadyReceivedElsewhereShowsTheServersErrorAndGrantsNothing()
		{
			OpenMissions();
			// Marking the reward collected on the server after the list has loaded leaves the
			// client's button stale, so reward_one gets 400 and the server's message.
			Mission("mi_tutorial_complete").collected_flag = true;
			Tap(Row + "0/BtnRecieve");
			WaitFor(Popup + "Contents/PopupContentsMessageView/Message [label \"This mission's reward cannot be received.\"]");
			Assert.Contains("PUT /api/v1/missions/reward_one.json 400", Server.Requests);
			// Nothing was granted, so free stone stays at the seeded 50.
			Assert.Equal(50, Server.User.Amount("free_stone"));
			Assert.DoesNotContain("GiftshipReceivePopupView", Screen);
		}

		[Fact]
		public void FullCharacterBoxStopsACharacterRewardWithTheGamesNotice()
		{
			// The full character box stops the limited tab's first reward on the client, before
			// any mission PUT is sent.
			Server.Seed.user.max_character = Server.Seed.user.characters.Count;
			OpenMissions();
			Tap(View + "BtnLimited");
			Tap(View + "Limited/Scroll/Table/0/BtnRecieve");
			WaitFor(Popup + "Title [label \"max_character_notice_title\"]");
			Assert.DoesNotContain(Server.Requests, x => x.StartsWith("PUT /api/v1/missions/"));
			Assert.False(Mission("mission_daily_login").collected_flag);
		}
	}
}
