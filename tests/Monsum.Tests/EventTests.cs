/*
 * Plays the event through the UI and checks both the screen and the test server's user record.
 * Each test starts from Home, which registers and closes the popup over the home screen, then
 * follows one route. The routes are the banner into the event stage and its medal drop, the quest
 * screen's Event tab for an event that has not begun, and the event medal shop. A test can change
 * Server.Seed before Home so the registered user starts with extra items.
 */
using System.Linq;
using App.Data.Cache;
using App.Define.Battle;
using Xunit;

namespace Monsum.Tests
{
	// The seed's event: the home's banner, the event quest on the quest screen's Event tab and its win's festival medals,
	// and the event medal shop where they are exchanged.
	public class EventTests : BattleTest
	{
		/// <summary>
		/// Path prefix of the event medal shop screen under Main.
		/// </summary>
		const string Shop = Main + "MedalExchangeEventSceneView/";

		/// <summary>
		/// Leaves a freshly registered player on the home screen with the popup closed, ready for
		/// taps.
		/// </summary>
		void Home()
		{
			Register();
			Tap("PopupView/Container/BtnClose");
		}

		[Fact]
		public void BannerLeadsToTheEventQuestWhoseWinDropsFestivalMedals()
		{
			Home();
			// Child 0 of the banner scroll is the first banner, which should lead to the event's
			// stage list.
			Tap(Main + "HomeSceneView/Container/MyPage/Banner/ScrollView/Container/0");
			WaitFor(Label(Main + "StageSelectSceneView/Container/Scroll/Table/1/Stage/LabelName", "Festival 1"));
			// Wins the stage whose row was just seen labelled Festival 1.
			WinStage("1", "00000");
			// Only this stage is recorded as cleared, and the win adds 3 event medals on the
			// server.
			Assert.Equal(new[] { "quest_event_20001_1" }, Server.User.cleared_stages);
			Assert.Equal(3, Server.User.Amount("medal_event"));
		}

		[Fact]
		public void EventTabListsTheEventQuestWhoseNextRoundIsAwaited()
		{
			Home();
			// Exactly one quest is waiting, and its begin time is later than now, so it has not
			// started yet.
			Assert.Equal(new[] { "Fire festival" }, MonsumCache.WaitingQuestInfos.Select(x => x.name));
			Assert.True(MonsumCache.WaitingQuestInfos[0].begin_time > App.Util.DateTimeUtil.UnixNow);
			Tap(Main + "HomeSceneView/Container/MyPage/Menu/BtnQuest");
			WaitFor(Main + "QuestSelectSceneView/Normal/Scroll/Table/1 ");
			// The Normal tab does not list the event quest; it appears only after switching to the
			// Event tab.
			Assert.DoesNotContain("Fire festival", Screen);
			Tap(Main + "QuestSelectSceneView/BtnEvent");
			WaitFor(Label(Main + "QuestSelectSceneView/Event/Scroll/Table/1/LabelName", "Fire festival"));
			// The trailing newline makes the match end at the _New mark itself, not at a child of
			// it.
			Assert.Contains(Main + "QuestSelectSceneView/BtnEvent/_New\n", Screen);
		}

		[Fact]
		public void EventMedalShopExchangesItsOwnProductForFestivalMedals()
		{
			Server.Seed.user.AddItem("medal_event", 3); // from a won event stage
			Home();
			Tap(Main + "HomeSceneView/EventShop/MedalShopEventIconView");
			// The label joins the count and its unit key, so 3 medals show as "3medal_unit".
			WaitFor(Label(Shop + "EventItemInfo/Current", "3medal_unit"));
			Assert.Contains(Label(Shop + "Container/ScrollView/Table/MedalExchangeRowView/Name", "Fire crystal x1"), Screen);
			// Next raises the exchange count to one before confirming.
			Tap(Shop + "Container/ScrollView/Table/MedalExchangeRowView/Input/Next");
			Press(Shop + "OperationPanel/BtnConfirm");
			WaitFor(Label("PopupView/Container/Title", "medal_exchange_event_popup_comfirm_title"));
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(Label("PopupView/Container/Title", "medal_exchange_popup_result_title"));
			// After one exchange the row's limit shows 2.
			Assert.Contains(Label(Shop + "Container/ScrollView/Table/MedalExchangeRowView/Limit/Amount", "2default_item_unit"), Screen);
			Assert.Contains("POST /api/v1/medal_shop/exchange.json 200", Server.Requests);
			// All 3 medals pay for one exchange of product 101, and the fire crystal arrives in
			// the user's letters.
			Assert.Equal(0, Server.User.Amount("medal_event"));
			Assert.Equal(1, Server.User.medal_exchanges[101]);
			Assert.Equal("crystal_fire", Server.User.letters.Last().giftship_info.object_key);
			Assert.Equal(30, Server.User.Amount("medal_bronze")); // the normal shop's medals untouched
		}
	}
}
