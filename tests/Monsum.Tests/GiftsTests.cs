/*
 * Drives the home screen's gift box, profile editing, daily login bonus and way back to the title
 * through the frame-stepping helpers, then checks the screen dump, the requests the server
 * recorded and the server's user state. The private helpers build on one another: ToHome registers
 * and closes the news popup that opens on arrival, OpenGiftBox and ToUserInfo start from that
 * home, and SubmitName fills whichever update window is open. Tests that need another starting
 * user change Server.Seed before ToHome or Register, as Register itself does. Tests that change
 * Server.User after a screen has loaded make the client's view out of date on purpose.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	// The home screen's own parts: the news popup, the gift box, the profile, the login bonus and the way back to the title.
	public class GiftsTests : GameTest
	{
		/// <summary>
		/// Home, Profile and Update start at the scene root; the others begin partway down the
		/// hierarchy and are found because Screen.Contains matches them inside longer lines.
		/// </summary>
		const string Home = "MainScene/UI Root/Container/HomeSceneView/Container/";
		const string Header = "GlobalMenuController/Container/GlobalHeader/";
		const string Box = "PopupView/Container/Contents/GiftBoxView/";
		/// <summary>
		/// Same-named siblings after the first are written with a #n suffix on the screen, so
		/// checks on Row only see the top gift row.
		/// </summary>
		const string Row = Box + "Scroll/ScrollView/Table/GiftBoxRowView/";
		const string Dialog = "DialogView/Container/";
		const string Profile = "MainScene/UI Root/Container/UserInfoSceneView/Container/Profile/";
		const string Update = "MainScene/UI Root/Container/UserInfoUpdateSceneView/Container/Window/";

		// Registers and closes the news popup that opens on arrival at the home.
		void ToHome()
		{
			Register("Tester");
			// The enabled quest button marks the plain home, since Register's seed skips the
			// tutorial and the bonus screen.
			WaitFor(Home + "MyPage/Menu/BtnQuest [button]");
			Tap("PopupView/Container/BtnClose");
			// Sixty frames let the popup finish closing before checking that no PopupView is left.
			Engine.RunFrames(60);
			Assert.DoesNotContain("PopupView/Container", Screen);
		}

		// The header's news button, then the gift button of the news popup.
		static void OpenGiftBox()
		{
			Tap(Header + "BtnPanel/BtnNews");
			WaitFor("NewsPopupView/Container/Grid/BtnGift");
			Player.Tap("NewsPopupView/Container/Grid/BtnGift");
			// Sixty frames give the gift box time to open; callers read Screen straight after
			// without waiting.
			Engine.RunFrames(60);
		}

		void ToUserInfo()
		{
			ToHome();
			Tap("GlobalMenuController/Container/GlobalFooter/BtnSetting");
			Tap(Home + "Setting/Menu/Grid/BtnUserInfo");
			// The label must equal the name Register used, which shows the user info screen has
			// loaded.
			WaitFor(Profile + "UserName [label \"Tester\"]");
		}

		static void SubmitName(string name)
		{
			// Used for both the name and the comment window, which share the Update path.
			WaitFor(Update + "BtnSubmit");
			Player.Type(Update + "InputField", name);
			Engine.RunFrames(60); // the submit button takes one tap a second
			Tap(Update + "BtnSubmit");
			// Sixty frames after the tap give time for the request or the validation dialog before
			// the caller waits on its result.
			Engine.RunFrames(60);
		}

		[Fact]
		public void ReceiveOneGift()
		{
			ToHome();
			OpenGiftBox();
			// The first row is letter id 1, as the PUT below and the remaining id 2 show.
			Assert.Contains(Row + "Name [label \"Magic stone x10\"]", Screen);
			Tap(Row + "BtnReceive");
			WaitFor(Dialog + "Message [label \"gift_receive_success\"]");
			Assert.Contains("PUT /api/v1/user_letters/1.json 200", Server.Requests);
			// The seed holds 50 free stones, so receiving the x10 letter gives 60.
			Assert.Equal(60, Server.User.Amount("free_stone"));
			Assert.Equal(new[] { 2 }, Server.User.letters.Select(x => x.id));

			Tap(Dialog + "Button/Grid/BtnPositive");
			Engine.RunFrames(30);
			Assert.DoesNotContain("Magic stone x10", Screen);
			Assert.Contains(Row + "Name [label \"Zephyr x1\"]", Screen);
			Assert.Contains(Header + "FreeStone/Label [label \"60\"]", Screen);
			Tap("PopupView/Container/Button/Grid/BtnClose");
			Tap(Header + "BtnPanel/BtnNews");
			// Two letters were seeded and one was received, so the gift badge counts 1.
			WaitFor("NewsPopupView/Container/Grid/BtnGift/Badge [label \"1\"]");
		}

		[Fact]
		public void ReceiveAllTakesOnlyTheGiftsLeft()
		{
			ToHome();
			OpenGiftBox();
			// Receiving the stone letter alone first leaves only the Zephyr letter for the bulk
			// receive.
			Tap(Row + "BtnReceive");
			Tap(Dialog + "Button/Grid/BtnPositive");
			Tap(Box + "BtnBundleReceive");
			WaitFor("GiftshipReceivePopupView/Container/Scroll/Table/0/Description [label \"Zephyr x1\"]");
			// A row 0 and no row 1 means the result held exactly one gift.
			Assert.DoesNotContain("GiftshipReceivePopupView/Container/Scroll/Table/1", Screen);
			Assert.Contains("POST /api/v1/user_letters/bulk.json 200", Server.Requests);
			// Still 60: the bulk receive granted no second stone.
			Assert.Equal(60, Server.User.Amount("free_stone"));
			Assert.Equal(5, Server.User.characters.Count);
			Assert.Empty(Server.User.letters);

			// With nothing left, closing the result closes the gift box too.
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			Engine.RunFrames(60);
			Assert.DoesNotContain("GiftBoxView", Screen);
			Tap(Header + "BtnPanel/BtnNews");
			Assert.DoesNotContain("BtnGift/Badge", Screen);
		}

		[Fact]
		public void FullCharacterBoxKeepsTheCharacterGift()
		{
			// A maximum equal to the current count makes the character box full, and only
			// character (acard) letters are left.
			Server.Seed.user.max_character = Server.Seed.user.characters.Count;
			Server.Seed.user.letters.RemoveAll(x => x.giftship_info.object_type != "acard");
			ToHome();
			OpenGiftBox();
			Tap(Row + "BtnReceive");
			WaitFor("PopupView/Container/Title [label \"max_character_notice_title\"]");
			Tap("PopupView/Container/Button/Grid/BtnClose");
			Engine.RunFrames(60);
			Tap(Box + "BtnBundleReceive");
			WaitFor("PopupView/Container/Title [label \"max_character_notice_title\"]");
			// Neither the single nor the bulk receive sent any letter request, so the letter is
			// still on the server.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("user_letters"));
			Assert.Single(Server.User.letters);
		}

		[Fact]
		public void EmptyGiftBoxShowsTheGamesDialog()
		{
			// With no letters, the gift button opens the game's empty dialog instead of the box,
			// and no letter request is sent.
			Server.Seed.user.letters.Clear();
			ToHome();
			OpenGiftBox();
			WaitFor(Dialog + "Message [label \"gift_box_popup_message_empty\"]");
			Assert.DoesNotContain("GiftBoxView", Screen);
			Assert.DoesNotContain(Server.Requests, x => x.Contains("user_letters"));
		}

		[Fact]
		public void GiftGoneFromTheServerReloadsTheBox()
		{
			ToHome();
			OpenGiftBox();
			// Removing the first letter on the server after the box has loaded makes the client's
			// top row stale, so its PUT gets 404 and the server's message.
			Server.User.letters.RemoveAt(0);
			Tap(Row + "BtnReceive");
			WaitFor("PopupContentsMessageView/Message [label \"No letter 1.\"]");
			Assert.Contains("PUT /api/v1/user_letters/1.json 404", Server.Requests);
			Tap("PopupView/Container/Button/Grid/BtnPositive"); // cancel
			Engine.RunFrames(60);
			// Dismissing the error makes the client load the list again with a GET, and the list
			// then starts at Zephyr x1.
			Assert.Contains("GET /api/v1/user_letters.json 200", Server.Requests);
			Assert.DoesNotContain("Magic stone x10", Screen);
			Assert.Contains(Row + "Name [label \"Zephyr x1\"]", Screen);
			// Nothing was granted, so free stone stays at the seeded 50.
			Assert.Equal(50, Server.User.Amount("free_stone"));
		}

		[Fact]
		public void ChangeNameAndComment()
		{
			// The header values are read after registration, so they come from this seeded rank
			// and exp.
			Server.Seed.user.rank = 2;
			Server.Seed.user.exp = 250;
			ToUserInfo();
			Assert.Contains(Header + "Rank/Label [label \"2\"]", Screen);
			Assert.Contains(Header + "ExpRemain/Label [label \"150\"]", Screen);
			Assert.Contains(Header + "Stamina/LabelCurrent [label \"30\"]", Screen);
			Assert.Contains(Header + "FreeStone/Label [label \"50\"]", Screen);
			Tap(Profile + "BtnUpdateUserName");
			SubmitName("Hero");
			WaitFor(Profile + "UserName [label \"Hero\"]");
			Assert.Contains(Header + "PlayerName/Label [label \"Hero\"]", Screen);
			Assert.Equal("Hero", Server.User.name);

			// The comment window goes through SubmitName too; the name assert below checks that a
			// comment update leaves the name as it was.
			Tap(Profile + "BtnUpdateComment");
			SubmitName("Let's go!");
			WaitFor(Profile + "Comment/Label [label \"Let's go!\"]");
			Assert.Equal("Let's go!", Server.User.comment);
			Assert.Equal("Hero", Server.User.name);
		}

		[Fact]
		public void EmptyOrTooLongNameShowsTheGamesDialogAndSendsNothing()
		{
			ToUserInfo();
			Tap(Profile + "BtnUpdateUserName");
			// Two blanks get the game's no-input dialog on the client, before any request.
			SubmitName("  ");
			WaitFor(Dialog + "Message [label \"dialog_message_user_name_no_inputed\"]");
			Tap(Dialog + "Button/Grid/BtnPositive");
			// Ten letters is one over the nine-letter limit.
			SubmitName("ABCDEFGHIJ");
			WaitFor(Dialog + "Message [label \"Use 9 characters or fewer.\"]");
			Assert.DoesNotContain(Server.Requests, x => x.Contains("profiles"));
			Assert.Equal("Tester", Server.User.name);
		}

		[Fact]
		public void FirstHomeOfTheDayGivesTheDaysLoginBonusToTheGiftBox()
		{
			Server.Seed.user.tutorial_battle_complete = Server.Seed.user.tutorial_complete = true; // not yet had today's bonus
			// newUser: true keeps Register from setting today's login_bonus_day, so the finished
			// tutorial seeded above leads to the login bonus screen.
			Register("Tester", newUser: true);
			WaitFor("LoginBonusSceneView/Container/Message/Label [label \"Welcome back!\"]");
			WaitFor("LoginBonusSceneView/TapScreen");
			Assert.Contains("LoginBonusStampView/Table/LoginBonusRowView/Label [label \"x1\"]", Screen); // the first day's, of seven
			Assert.Equal(7, Screen.Split('\n').Count(x => x.Contains("LoginBonusStampView/Table/LoginBonusRowView") && x.Contains("/Label [label")));
			Player.Tap("MainScene/UI Root/Container/LoginBonusSceneView/Container");
			WaitFor(Home + "MyPage/Menu/BtnQuest [button]");
			Tap("PopupView/Container/BtnClose");
			OpenGiftBox();
			// The bonus letter may be in any row, so this matches lines that start with the row
			// path, with or without a #n suffix, and end in its name.
			Assert.Contains(Screen.Split('\n'), x => x.StartsWith(Row.TrimEnd('/')) && x.EndsWith("/Name [label \"Magic stone x1\"]"));
			Assert.Equal("Daily login bonus", Server.User.letters.Last().title);

			// A second start that day: straight to the home, no second bonus.
			TutorialTests.Restart();
			Engine.RunFrames(60);
			Assert.DoesNotContain("LoginBonusSceneView", Screen);
			// The two seeded letters plus one bonus letter make 3; a second bonus would make 4.
			Assert.Equal(3, Server.User.letters.Count);
			// One home load for each start, and both returned 200.
			Assert.Equal(2, Server.Requests.Count(x => x.StartsWith("GET /api/v4/home.json 200")));
		}

		[Fact]
		public void OtherMenuReturnsToTheTitle()
		{
			ToHome();
			Tap("GlobalMenuController/Container/GlobalFooter/BtnSetting");
			Tap(Home + "Setting/Menu/Grid/BtnOther");
			Tap("MainScene/UI Root/Container/OtherSceneView/Container/Grid/BtnTop");
			WaitFor("TitleSceneView/Container/UserSearchNumber [label \"ID:200,000,001\"]");
			WaitFor("TitleSceneView/Container/TapToStart");
			Player.Tap("TitleScene/UI Root/Container/TitleSceneView/Container");
			WaitFor("DownloadSceneView/Container/DownloadStatusPanel/Container/TapScreen");
			Player.Tap("DownloadScene/UI Root/Container/DownloadSceneView/Container");
			WaitFor(Home + "MyPage/Menu/BtnQuest [button]");
			// Going back through the title keeps the same account: one registration, but the home
			// is loaded a second time.
			Assert.Single(Server.Requests, x => x.StartsWith("POST /api/v1/users/registration.json"));
			Assert.Equal(2, Server.Requests.Count(x => x.StartsWith("GET /api/v4/home.json")));
		}
	}
}
