/*
 * Exercises the friend screens against the test server: the request list, the friend list with its
 * favourite and delete buttons, and search by number. Most tests reach the menu through
 * OpenFriends, then check the screen lines and the server user's friend, request, sent-request and
 * favourite ids. The expected counts rest on the registered user starting with friends 101 and 102
 * and one request from 103. One test plays two devices in turn. It resets the engine, switches
 * MONSUM_PERSISTENT to another folder and clears static caches, so that the second device begins
 * as a separate program.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class FriendTests : GameTest
	{
		/// <summary>
		/// Path prefixes of the friend scene's views; ListRow and RequestRow name the first row,
		/// and later tests reach the second row by inserting "#2" after RowView.
		/// </summary>
		const string Scene = "FriendScene/UI Root/Container/";
		const string Menu = Scene + "FriendMenuSceneView/";
		const string ListRow = Scene + "FriendListSceneView/Friend/Scroll/Table/FriendListRowView/";
		const string RequestRow = Scene + "FriendRequestListSceneView/Friend/Scroll/Table/FriendListRowView/";
		const string Search = Scene + "FriendSearchSceneView/";
		const string ResultRow = Scene + "FriendSearchResultSceneView/Container/FriendListRowView/";
		const string Popup = "PopupView/Container/";
		/// <summary>
		/// The footer's back button, used to return from a list to the friend menu.
		/// </summary>
		const string Back = "GlobalMenuController/Container/GlobalFooter/BtnBack";

		// A new player opens the friend screen from home: the header's news button, then its friend button.
		void OpenFriends()
		{
			Register("Tester");
			Tap(Popup + "BtnClose");
			Tap("GlobalMenuController/Container/GlobalHeader/BtnPanel/BtnNews");
			Tap("NewsPopupView/Container/Grid/BtnFriend");
			// Waits until the menu's list button is shown as a button, so the taps that follow can
			// land.
			WaitFor(Menu + "BtnFriendList [button]");
		}

		// The user names of the rows under `view`, top to bottom.
		static string[] Names(string view)
		{
			// A label line holds its text between the first pair of double quotes, so ...UserName
			// [label "X"] yields X.
			return Rows.Where(l => l.StartsWith(Scene + view) && l.Contains("FriendListRowView/UserName [label"))
				.Select(l => l.Split('"')[1]).ToArray();
		}

		// The favourite icons of the friend list's rows, top to bottom.
		static string[] Favourites()
		{
			// Takes the last space-separated word without trailing ']' or '\r', so ...Icon [sprite
			// fav_ico_a] yields fav_ico_a.
			return Rows.Where(l => l.StartsWith(ListRow + "BtnFavorite/Icon [sprite "))
				.Select(l => l.Substring(l.LastIndexOf(' ') + 1).TrimEnd(']', '\r')).ToArray();
		}

		/// <summary>
		/// Opens the search view, types the number into its input and taps search, then runs 60
		/// frames before the caller waits for a result.
		/// </summary>
		void SearchFor(string number)
		{
			Tap(Menu + "BtnFriendSearch");
			WaitFor(Search + "BtnSearch [button]");
			Player.Type(Search + "Input/Label", number);
			Tap(Search + "BtnSearch");
			Engine.RunFrames(60);
		}

		[Fact]
		public void AcceptedRequestShowsInTheFriendListAndOnTheServer()
		{
			OpenFriends();
			// The request button's badge counts the one pending request.
			Assert.Contains(Menu + "BtnFriendRequestList/_Badge/Label [label \"1\"]", Screen);
			Tap(Menu + "BtnFriendRequestList");
			WaitFor(RequestRow + "UserName [label \"Cleo\"]");
			Tap(RequestRow + "BtnAction");
			// Positive approves the request; the second positive only closes the completion popup.
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Popup + "Title [label \"friend_approve_complete\"]");
			Tap(Popup + "Button/Grid/BtnPositive");
			Engine.RunFrames(30);
			Assert.Empty(Names("FriendRequestListSceneView"));
			Tap(Back);
			Tap(Menu + "BtnFriendList");
			// Approval brings the count to 3 friends out of a limit of 20.
			WaitFor(Scene + "FriendListSceneView/LabelFriendNum [label \"3/20\"]");
			Assert.Equal(new[] { "Aria", "Bram", "Cleo" }, Names("FriendListSceneView"));
			Assert.Contains("PUT /api/v1/friend_requests/apply.json 200", Server.Requests);
			// The new friend 103 follows the two existing friends on the server, and no request is
			// left.
			Assert.Equal(new[] { 101, 102, 103 }, Server.User.friend_ids);
			Assert.Empty(Server.User.request_from_ids);
		}

		[Fact]
		public void FavouriteTogglesAreStoredAndReadBack()
		{
			OpenFriends();
			Tap(Menu + "BtnFriendList");
			WaitFor(ListRow + "BtnFavorite/Icon [sprite fav_ico_a]");
			// The first row starts as a favourite (fav_ico_a); the tap clears it, so both rows
			// show fav_ico_d and the server holds no favourite ids.
			Tap(ListRow + "BtnFavorite");
			Engine.RunFrames(30);
			Assert.Equal(new[] { "fav_ico_d", "fav_ico_d" }, Favourites());
			Assert.Empty(Server.User.favorite_ids);

			// Leaving and opening the friend screen again reads the list from the server.
			Tap("GlobalMenuController/Container/GlobalFooter/BtnMyPage");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Tap("GlobalMenuController/Container/GlobalHeader/BtnPanel/BtnNews");
			Tap("NewsPopupView/Container/Grid/BtnFriend");
			Tap(Menu + "BtnFriendList");
			WaitFor(ListRow + "UserName [label \"Aria\"]");
			Assert.Equal(new[] { "fav_ico_d", "fav_ico_d" }, Favourites());
			Tap(ListRow + "BtnFavorite");
			Engine.RunFrames(30);
			Assert.Equal(new[] { "fav_ico_a", "fav_ico_d" }, Favourites());
			Assert.Equal(new[] { 101 }, Server.User.favorite_ids);
			// Exactly two list fetches, one per opening, so the second list is read from the
			// server.
			Assert.Equal(2, Server.Requests.Count(x => x == "GET /api/v1/friendships.json 200"));
			Assert.Contains("PUT /api/v1/friendships/add_favorite.json 200", Server.Requests);
		}

		[Fact]
		public void DeletingAFriendRemovesTheRowAndTheFriendship()
		{
			OpenFriends();
			Tap(Menu + "BtnFriendList");
			WaitFor(ListRow + "UserName [label \"Aria\"]");
			// A friend row's action button asks to delete, and positive confirms it.
			Tap(ListRow + "BtnAction");
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Popup + "Title [label \"friend_delete\"]");
			Tap(Popup + "Button/Grid/BtnClose");
			// Deleting friend 101 leaves 1 of 20, and its favourite is removed with it.
			WaitFor(Scene + "FriendListSceneView/LabelFriendNum [label \"1/20\"]");
			Assert.Equal(new[] { "Bram" }, Names("FriendListSceneView"));
			Assert.Equal(new[] { 102 }, Server.User.friend_ids);
			Assert.Empty(Server.User.favorite_ids);
		}

		[Fact]
		public void AFailedDeleteKeepsTheFriend()
		{
			OpenFriends();
			Tap(Menu + "BtnFriendList");
			WaitFor(ListRow + "UserName [label \"Aria\"]");
			Server.User.friend_ids.Remove(101); // the friendship ended meanwhile
			Tap(ListRow + "BtnAction");
			Tap(Popup + "Button/Grid/BtnPositive");
			// The server answers 404, and the game shows its API error popup with the server's
			// message; the rows and the count stay as they were.
			WaitFor(Popup + "Title [label \"popup_title_api_error\"]");
			Assert.Contains("Message [label \"User 101 is not a friend.\"]", Screen);
			Assert.Contains("DELETE /api/v1/friendships.json 404", Server.Requests);
			Assert.DoesNotContain("friend_delete\"", Screen);
			Assert.Equal(new[] { "Aria", "Bram" }, Names("FriendListSceneView"));
			Assert.Contains(Scene + "FriendListSceneView/LabelFriendNum [label \"2/20\"]", Screen);
		}

		[Fact]
		public void RejectingEveryRequestClearsThemOnTheServer()
		{
			OpenFriends();
			// A second pending request, 104, is added before the list opens, so two rows appear.
			Server.User.request_from_ids.Add(104);
			Tap(Menu + "BtnFriendRequestList");
			// The second row's path has "#2" after RowView.
			WaitFor(RequestRow.Replace("RowView/", "RowView#2/") + "UserName [label \"Dax\"]");
			Assert.Equal(new[] { "Cleo", "Dax" }, Names("FriendRequestListSceneView"));
			Tap(Scene + "FriendRequestListSceneView/BtnAllReject");
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Popup + "Title [label \"friend_request_all_reject_complete_title\"]");
			Tap(Popup + "Button/Grid/BtnClose");
			// With no requests left, the reject-all button is shown disabled.
			WaitFor(Scene + "FriendRequestListSceneView/BtnAllReject [button] [button disabled]");
			Assert.Empty(Names("FriendRequestListSceneView"));
			Assert.Empty(Server.User.request_from_ids);
			// Rejecting adds no friend: only the two original friends remain.
			Assert.Equal(new[] { 101, 102 }, Server.User.friend_ids);
		}

		[Fact]
		public void RequestListUnreachableShowsTheGamesErrorThenTheMenuAgain()
		{
			OpenFriends();
			Engine.RunFrames(120); // the menu has faded in
			Server.Stop(); // the network is gone
			Tap(Menu + "BtnFriendRequestList");
			WaitFor(Popup + "Title [label \"popup_title_api_error\"]");
			Tap(Popup + "Button/Grid/BtnPositive"); // btn_cancel
			Engine.RunFrames(120);
			// After the cancel, the fade overlay is gone and the menu's button is live again.
			Assert.DoesNotContain("FriendScene/UI Root/Fade", Screen);
			Assert.Contains(Menu + "BtnFriendRequestList [button]", Screen);
		}

		[Fact]
		public void RejectingOneRequestMakesNoFriend()
		{
			OpenFriends();
			Tap(Menu + "BtnFriendRequestList");
			WaitFor(RequestRow + "UserName [label \"Cleo\"]");
			Tap(RequestRow + "BtnAction");
			// Negative rejects this one request; positive then only closes the completion popup.
			Tap(Popup + "Button/Grid/BtnNegative");
			WaitFor(Popup + "Title [label \"friend_reject_complete\"]");
			Tap(Popup + "Button/Grid/BtnPositive");
			Engine.RunFrames(30);
			Assert.Empty(Names("FriendRequestListSceneView"));
			Assert.Contains("DELETE /api/v1/friend_requests.json 200", Server.Requests);
			Assert.Empty(Server.User.request_from_ids);
			Assert.Equal(new[] { 101, 102 }, Server.User.friend_ids);
		}

		[Fact]
		public void SearchingANumberAndSendingARequest()
		{
			OpenFriends();
			// The number is typed with commas between digit groups, and the search still finds the
			// user whose id, 104, receives the request.
			SearchFor("100,000,104");
			WaitFor(ResultRow + "UserName [label \"Dax\"]");
			// A user who is not a friend gets the apply sprite on the action button.
			Assert.Contains(ResultRow + "BtnAction/Background [sprite btn_friend_apply]", Screen);
			Tap(ResultRow + "BtnAction");
			Tap(Popup + "Button/Grid/BtnPositive");
			WaitFor(Popup + "Title [label \"dialog_friend_request_complete_header\"]");
			Tap(Popup + "Button/Grid/BtnClose");
			WaitFor(Search + "BtnSearch [button]");
			Assert.Contains("POST /api/v1/friend_requests.json 200", Server.Requests);
			Assert.Equal(new[] { 104 }, Server.User.sent_request_ids);
		}

		[Fact]
		public void AFriendFoundBySearchIsShownAsAFriend()
		{
			OpenFriends();
			SearchFor("100000101");
			WaitFor(ResultRow + "UserName [label \"Aria\"]");
			// For a friend, the same button shows delete, and the result row also shows the
			// favourite state.
			Assert.Contains(ResultRow + "BtnAction/Background [sprite btn_friend_delete]", Screen);
			Assert.Contains(ResultRow + "BtnFavorite/Icon [sprite fav_ico_a]", Screen);
		}

		// The friend screen from the home: the news closed, the header's news button, its friend button.
		static void FriendsAfterStart()
		{
			// Closes the popup over the home and runs 60 frames before the header is tapped.
			Tap(Popup + "BtnClose");
			Engine.RunFrames(60);
			Tap("GlobalMenuController/Container/GlobalHeader/BtnPanel/BtnNews");
			Tap("NewsPopupView/Container/Grid/BtnFriend");
			WaitFor(Menu + "BtnFriendList [button]");
		}

		// The other device runs its own program: the game's static caches and popup manager start empty.
		static void NewProgram()
		{
			const System.Reflection.BindingFlags Static = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
			// Nulls each private static reference field of MonsumCache that is neither const nor
			// readonly; value-type fields keep their values.
			foreach (var f in typeof(App.Data.Cache.MonsumCache).GetFields(Static).Where(x => !x.IsLiteral && !x.IsInitOnly && !x.FieldType.IsValueType)) f.SetValue(null, null);
			// Clears the popup manager's _instance, so no instance from the first program remains.
			typeof(App.Manager.PopupManager).GetField("_instance", Static).SetValue(null, null);
		}

		[Fact]
		public void RegisteredPlayersFindAndBefriendEachOther()
		{
			// Player A registers on one device; player B on another finds A by A's number and sends a request.
			Register("Alice");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Tap(Popup + "BtnClose");
			Engine.RunFrames(60);
			// Alice's server record is kept here, because Server.User is read again after Bob
			// registers.
			var alice = Server.User;
			// Device B uses A's persistent folder path with "-b" appended, so its saved data stays
			// apart from A's.
			var deviceA = Environment.GetEnvironmentVariable("MONSUM_PERSISTENT");
			Engine.Reset();
			Environment.SetEnvironmentVariable("MONSUM_PERSISTENT", deviceA + "-b");
			try
			{
				NewProgram();
				Register("Bob");
				var bob = Server.User;
				FriendsAfterStart();
				SearchFor(alice.search_number.ToString());
				WaitFor(ResultRow + "UserName [label \"Alice\"]");
				Tap(ResultRow + "BtnAction");
				Tap(Popup + "Button/Grid/BtnPositive");
				WaitFor(Popup + "Title [label \"dialog_friend_request_complete_header\"]");
				// Alice now has the existing request 103 followed by Bob's.
				Assert.Equal(new[] { 103, bob.user_id }, alice.request_from_ids);
				Tap(Popup + "Button/Grid/BtnClose");
				WaitFor(Search + "BtnSearch [button]");

				// A starts again on its device: B's request is listed, and A approves it.
				Engine.Reset();
				// A's folder is set again before the restart, so A starts with its own saved data.
				Environment.SetEnvironmentVariable("MONSUM_PERSISTENT", deviceA);
				TutorialTests.Restart();
				FriendsAfterStart();
				Tap(Menu + "BtnFriendRequestList");
				// Bob's request is the second row, after the existing one.
				WaitFor(RequestRow.Replace("FriendListRowView/", "FriendListRowView#2/") + "UserName [label \"Bob\"]");
				Assert.Equal(new[] { "Cleo", "Bob" }, Names("FriendRequestListSceneView"));
				Tap(RequestRow.Replace("FriendListRowView/", "FriendListRowView#2/") + "BtnAction");
				Tap(Popup + "Button/Grid/BtnPositive");
				WaitFor(Popup + "Title [label \"friend_approve_complete\"]");
				Tap(Popup + "Button/Grid/BtnPositive");
				Tap(Back);
				Tap(Menu + "BtnFriendList");
				WaitFor(Scene + "FriendListSceneView/LabelFriendNum [label \"3/20\"]");
				Assert.Equal(new[] { "Aria", "Bram", "Bob" }, Names("FriendListSceneView"));
				// The friendship is recorded on both users, and Bob's sent request is cleared.
				Assert.Contains(alice.user_id, bob.friend_ids);
				Assert.Contains(bob.user_id, alice.friend_ids);
				Assert.Empty(bob.sent_request_ids);
			}
			finally
			{
				// Removes B's folder; an IOException, including a missing folder, is ignored so
				// cleanup cannot fail the test.
				try { Directory.Delete(deviceA + "-b", true); } catch (IOException) { }
			}
		}

		[Fact]
		public void AnUnknownNumberShowsTheGamesPopup()
		{
			OpenFriends();
			SearchFor("999");
			// The server's 404 leads to the game's invalid-number dialog, with no result view and
			// no request sent.
			WaitFor("DialogView/Container/Message [label \"friend_search_message_invalid_search_number\"]");
			Assert.Contains("GET /api/v1/user_search/999.json 404", Server.Requests);
			Assert.DoesNotContain("FriendSearchResultSceneView", Screen);
			Assert.DoesNotContain("POST /api/v1/friend_requests.json 200", Server.Requests);
		}
	}
}
