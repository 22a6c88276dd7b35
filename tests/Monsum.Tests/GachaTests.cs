/*
 * Runs the gacha routes through the UI and checks the screen and the test server's user. Tests
 * open the home's gacha page, pick a gacha and pay with free stones, charge stones or friend
 * points, then follow the draw's animation to the result with WatchToResult. The assertions count
 * from a user holding 50 free stones, 3 charge stones, 600 friend points and 4 characters.
 * Shortage and full-box cases change Server.Seed before registration or Server.User afterwards.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	// The gacha: from the home's gacha page (the footer's gacha button) to the premium gacha screen and the friend gacha popup,
	// through the draw's animation to its result and back.
	public class GachaTests : GameTest
	{
		/// <summary>
		/// Path prefixes of the header, footer, gacha page, gacha rows, animation, result and
		/// popups.
		/// </summary>
		const string Header = "GlobalMenuController/Container/GlobalHeader/";
		const string Footer = "GlobalMenuController/Container/GlobalFooter/";
		const string GachaMenu = "MainScene/UI Root/Container/HomeSceneView/Container/Gacha/Menu/";
		const string Row = "MainScene/UI Root/Container/GachaSceneView/ScrollView/Table/GachaRowView/";
		const string Animation = "MainScene/UI Root/Container/GachaAnimationSceneView";
		const string Result = "MainScene/UI Root/Container/GachaResultSceneView/";
		const string Popup = "PopupView/Container/";
		const string StonePopup = Popup + "Contents/GachaSelectStonePopupView/";
		const string FriendPopup = Popup + "Contents/FriendGachaPopupView/";
		const string Yes = Popup + "Button/Grid/BtnPositive";

		// A new player on the home screen: the news closed, then the footer's gacha page.
		void OpenGachaPage()
		{
			Register("Tester");
			Tap(Popup + "BtnClose");
			Press(Footer + "BtnGacha");
			// Waits until the premium button is live before any test presses it.
			WaitFor(GachaMenu + "BtnPremium [button]");
		}

		// The premium gacha's screen and the stone choice of its one-draw button.
		void ChooseStonesForOneDraw()
		{
			OpenGachaPage();
			Press(GachaMenu + "BtnPremium");
			WaitFor(Label(Row + "Title/Label", "Premium gacha"));
			// Only the premium gacha row is on this screen; the friend gacha is opened from the
			// page instead.
			Assert.DoesNotContain("Friend gacha", Screen);
			Tap(Row + "Grid/GachaPlayButtonView");
			// The label joins the amount and its unit key, so the 50 free stones held show as
			// "50default_item_unit".
			WaitFor(Label(StonePopup + "FreeStone/Label", "possession : 50default_item_unit"));
		}

		// Watches the draw: a tap when the screen asks for one, until the result.
		static void WatchToResult()
		{
			// Waiting for the skip button first means the loop cannot end before the animation has
			// begun.
			WaitFor(Animation + "/Panel/BtnSkip [button]");
			// Runs up to 1200 frames in steps of 10, tapping the animation whenever its prompt
			// shows, until the result's OK button appears; the WaitFor below then waits for that
			// button once more.
			for (int i = 0; i < 1200 && !Screen.Contains(Result + "BtnOK [button]"); i += 10)
			{
				// The trailing newline matches the prompt's own line, not a child path under it.
				if (Screen.Contains(Animation + "/Panel/TapToScreen\n")) Player.Tap(Animation);
				Engine.RunFrames(10);
			}
			WaitFor(Result + "BtnOK [button]");
		}

		[Fact]
		public void PremiumGachaSpendsFreeStonesAndShowsTheDrawnCharacter()
		{
			ChooseStonesForOneDraw();
			Tap(StonePopup + "BtnFreeStone");
			Tap(Yes);
			WatchToResult();
			// One draw takes 5 free stones (50 to 45) and adds z0004_02_v01 as the fifth
			// character.
			Assert.Contains(Label(Result + "Container/Panel/Table/CharacterIconView/Job/Label", "Axe"), Screen);
			Assert.Equal(45, Server.User.Amount("free_stone"));
			Assert.Equal("z0004_02_v01", Server.User.characters.Last().character_key);
			Assert.Equal(5, Server.User.characters.Count);

			Tap(Result + "BtnOK");
			WaitFor(Label(Row + "Title/Label", "Premium gacha"));
			// The header shows the new free-stone count, 45.
			Assert.Contains(Label(Header + "FreeStone/Label", "45"), Screen);
			Press(Footer + "BtnBack");
			WaitFor(GachaMenu + "BtnPremium [button]");
			Assert.Contains("POST /api/v1/gacha/play.json 200", Server.Requests);
		}

		// The play button of the gacha row titled `title`, tapped as a finger on it.
		static void PlayOnce(string title)
		{
			// Polls for up to 1200 frames until a row with this title is listed.
			for (int i = 0; i < 1200 && !Rows.Contains(Label(Row + "Title/Label", title)); i += 10) Engine.RunFrames(10);
			// The row's path is the text before "/Title/Label [", so the tap lands on the play
			// button of whichever GachaRowView holds that title.
			var line = Screen.Split('\n').First(x => x.EndsWith("/Title/Label [label \"" + title + "\"]") && x.Contains("GachaRowView"));
			Tap(line.Substring(0, line.IndexOf("/Title/Label [")) + "/Grid/GachaPlayButtonView");
		}

		[Fact]
		public void OnceOnlyDiscountGachaIsBoughtOnceAtItsPrice()
		{
			OpenGachaPage();
			Press(GachaMenu + "BtnPremium");
			PlayOnce("First-time gacha");
			// The one-time offer's popup shows the 3 charge stones held.
			WaitFor(Label(Popup + "Contents/GachaDiscountOnlyOnceConfirmPopupView/CurrentChargeStoneAmount/Label", "possession: 3default_item_unit"));
			Tap(Popup + "Button/Grid/BtnNegative"); // its OK
			WatchToResult();
			Assert.Contains(Label(Result + "Container/Panel/Table/CharacterIconView/Job/Label", "Clr"), Screen);
			// All 3 charge stones are spent, free stones stay at 50, and the drawn character is
			// m0001_01_v01.
			Assert.Equal(0, Server.User.Amount("charge_stone"));
			Assert.Equal(50, Server.User.Amount("free_stone"));
			Assert.Equal("m0001_01_v01", Server.User.characters.Last().character_key);

			// No longer offered: back on the gacha screen, the premium gacha stands alone.
			Tap(Result + "BtnOK");
			WaitFor(Label(Row + "Title/Label", "Premium gacha"));
			Assert.DoesNotContain("First-time gacha", Screen);
			// Exactly one draw was posted.
			Assert.Single(Server.Requests, x => x == "POST /api/v1/gacha/play.json 200");
		}

		[Fact]
		public void FriendGachaDrawsAsOftenAsTheFriendPointsAllow()
		{
			OpenGachaPage();
			// The badge shows 3, the number of draws 600 points pay for; the result below holds 3
			// characters with 0 points left, which is 200 points a draw.
			Assert.Contains(Label(GachaMenu + "BtnFriend/_Badge/Label", "3"), Screen);
			Press(GachaMenu + "BtnFriend");
			WaitFor(Label(FriendPopup + "FriendPoint/Label", "possession : 600friend_point_unit"));
			Tap(FriendPopup + "BtnContinuous");
			WatchToResult();
			Assert.Equal(3, Rows.Count(x => x.EndsWith("Table/CharacterIconView")));
			Assert.Equal(0, Server.User.Amount("friend_point"));
			// The three drawn characters follow the 4 original ones.
			Assert.Equal(new[] { "z0004_01_v01", "c0135_02_v01", "c0135_02_v01" }, Server.User.characters.Skip(4).Select(x => x.character_key));

			Tap(Result + "BtnOK");
			WaitFor(Label(GachaMenu + "BtnFriend/_FriendPoint/Label", "0friend_point_unit"));
			// With no points left, the badge is gone.
			Assert.DoesNotContain(GachaMenu + "BtnFriend/_Badge", Screen);
			Assert.Contains("POST /api/v1/gacha/play/friend_point.json 200", Server.Requests);
		}

		[Fact]
		public void TooFewChargeStonesShowTheNotEnoughPopupAndSpendNothing()
		{
			ChooseStonesForOneDraw();
			// The 3 charge stones held are too few for this draw, so the not-enough popup appears;
			// negative closes it.
			Tap(StonePopup + "BtnChargeStone");
			WaitFor(Popup + "Contents/NotEnoughChargeStonePopupView/LabelDescription");
			Tap(Popup + "Button/Grid/BtnNegative");
			Engine.RunFrames(60);
			Assert.Contains(Row + "Title/Label", Screen);
			Assert.DoesNotContain(Animation, Screen);
			Assert.DoesNotContain(Server.Requests, x => x.StartsWith("POST /api/v1/gacha/play"));
			Assert.Equal(50, Server.User.Amount("free_stone"));
			Assert.Equal(4, Server.User.characters.Count);
		}

		[Fact]
		public void TooFewFriendPointsOfferNoDraw()
		{
			// 150 points pay for no friend draw, so the popup offers neither button.
			Server.Seed.user.items.First(x => x.item_key == "friend_point").amount = 150;
			OpenGachaPage();
			Press(GachaMenu + "BtnFriend");
			WaitFor(FriendPopup + "LabelNotEnough");
			Assert.DoesNotContain(FriendPopup + "BtnOnce", Screen);
			Assert.DoesNotContain(FriendPopup + "BtnContinuous", Screen);
			Assert.DoesNotContain(Server.Requests, x => x.StartsWith("POST /api/v1/gacha/play"));
		}

		[Fact]
		public void AFullCharacterBoxStopsTheDrawWithTheGamesNotice()
		{
			// The box limit equals the current count of 4, so any draw would exceed it.
			Server.Seed.user.max_character = Server.Seed.user.characters.Count;
			OpenGachaPage();
			Press(GachaMenu + "BtnFriend");
			Tap(FriendPopup + "BtnOnce");
			// The notice shows 4/4, and nothing is posted or spent.
			WaitFor(Label(Popup + "Contents/MaxCharacterNoticeView/CharacterNum", "4/4"));
			Assert.DoesNotContain(Server.Requests, x => x.StartsWith("POST /api/v1/gacha/play"));
			Assert.Equal(600, Server.User.Amount("friend_point"));
		}

		[Fact]
		public void StonesSpentElsewhereAreRefusedByTheServerAndNothingIsDrawn()
		{
			ChooseStonesForOneDraw();
			Server.User.items.First(x => x.item_key == "free_stone").amount = 3; // spent on another device meanwhile
			Tap(StonePopup + "BtnFreeStone");
			Tap(Yes);
			// The server refuses with 400 and the game shows its message, even though the screen
			// still showed 50 stones when the draw was confirmed.
			WaitFor(Label(Popup + "Contents/PopupContentsMessageView/Message", "Not enough Magic stone."));
			Tap(Yes);
			Engine.RunFrames(60);
			Assert.Contains(Row + "Title/Label", Screen);
			Assert.DoesNotContain(Animation, Screen);
			Assert.Contains("POST /api/v1/gacha/play.json 400", Server.Requests);
			// The server kept the 3 stones and the 4 characters unchanged.
			Assert.Equal(3, Server.User.Amount("free_stone"));
			Assert.Equal(4, Server.User.characters.Count);
		}
	}
}
