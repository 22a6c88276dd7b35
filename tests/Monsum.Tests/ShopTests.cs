/*
 * Drives the home screen's shop through the UI and checks each outcome on the screen, in the
 * server's request log and in its user record. Each test begins with OpenShopPage, which clears
 * the static store controller before registering and opening the shop page. Costs are traced from
 * the seeded user, who has 50 free stones, 3 charge stones and 30 bronze medals. Refusals are
 * forced in two ways: by changing server state after the page is shown, or by letting the store
 * report a purchase that the server then rejects.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Monsum.Tests
{
	// The shop page of the home screen: stones (Unity IAP answers unpaid), stamina recovery, box expansions, medal exchange.
	public class ShopTests : GameTest
	{
		const string Header = "GlobalMenuController/Container/GlobalHeader/";
		const string Footer = "GlobalMenuController/Container/GlobalFooter/";
		const string ShopMenu = "MainScene/UI Root/Container/HomeSceneView/Container/Shop/Menu/Grid/";
		const string Medals = "MainScene/UI Root/Container/MedalExchangeSceneView/";
		const string FirstRow = Medals + "Container/Scroll/Table/MedalExchangeRowView/";
		/// <summary>
		/// Yes is the generic popup's positive button, used to confirm the spends below.
		/// </summary>
		const string Popup = "PopupView/Container/";
		const string Yes = Popup + "Button/Grid/BtnPositive";
		const string Dialog = "DialogView/Container/";

		// A new player on the home screen: the news closed, then the footer's shop page.
		void OpenShopPage()
		{
			// A new start of the app: Unity IAP has not been initialised yet.
			Type.GetType("App.View.Shop.ShopPopupView, Assembly-CSharp")
				.GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Register("Tester");
			Tap(Popup + "BtnClose");
			Press(Footer + "BtnShop");
			// Waiting for the buy-stone button to become tappable shows the shop page is ready
			// before any press.
			WaitFor(ShopMenu + "BtnBuyStone [button]");
		}

		// The stone shop for an adult: the first product's purchase button.
		void BuyFirstStoneProduct()
		{
			OpenShopPage();
			Press(ShopMenu + "BtnBuyStone");
			Press(Popup + "Contents/ShopAgeSelectView/BtnAdultAge");
			WaitFor("ProductView/Name [label \"5 magic stones\"]");
			Press(Popup + "Contents/ShopPopupView/Container/Scroll/ScrollView/Table/ProductView/Select/BtnPurchase");
		}

		[Fact]
		public void MedalExchangeIsStoredAndShown()
		{
			OpenShopPage();
			// Swaps the menu tail for the medal panel, giving
			// .../Container/Shop/MedalPossession/Panel/Container/Bronze/Count.
			var bronze = ShopMenu.Replace("Menu/Grid/", "MedalPossession/Panel/Container/Bronze/Count");
			Assert.Contains(Label(bronze, "30"), Screen);
			Press(ShopMenu + "BtnChangeMedal");
			WaitFor(Label(FirstRow + "Name", "Cinder x1"));
			// Raises the first row's counter by one; confirming it exchanges 10 bronze medals,
			// taking 30 down to 20.
			Press(FirstRow + "Input/Next");
			Press(Medals + "OperationPanel/BtnConfirm");
			WaitFor("medal_exchange_popup_confirm_message");
			Press(Yes);
			WaitFor("medal_exchange_popup_result_message");
			Assert.Contains(Label(Medals + "MedalInfoView/Bronze/Current", "20medal_unit"), Screen);
			Assert.Contains("POST /api/v1/medal_shop/exchange.json 200", Server.Requests);
			Assert.Equal(20, Server.User.Amount("medal_bronze"));
			Assert.Equal(1, Server.User.medal_exchanges[1]);
			// The exchanged reward arrives as a letter titled Medal exchange.
			Assert.Contains(Server.User.letters, x => x.giftship_info.object_key == "c0135_02_v01" && x.title == "Medal exchange");
			Press(Yes);
			Press(Footer + "BtnBack");
			// Back on the shop page, the medal panel shows the new count of 20.
			WaitFor(Label(bronze, "20"));
		}

		[Fact]
		public void MedalsRunningOutStopTheSelection()
		{
			OpenShopPage();
			Press(ShopMenu + "BtnChangeMedal");
			// Three steps at 10 medals each use up all 30, so Next turns disabled.
			for (int i = 0; i < 3; i++) Press(FirstRow + "Input/Next");
			WaitFor(FirstRow + "Input/Next [button] [button disabled]");
			// Player.Tap hits the disabled button directly; 10 frames later the count is still 3,
			// no medals remain, and the server keeps its 30.
			Player.Tap(FirstRow + "Input/Next");
			Engine.RunFrames(10);
			Assert.Contains(Label(FirstRow + "Input/Label", "3"), Screen);
			Assert.Contains(Label(Medals + "MedalInfoView/Bronze/Remaining", "0medal_unit"), Screen);
			Assert.Equal(30, Server.User.Amount("medal_bronze"));
		}

		[Fact]
		public void StaminaRecoveryWithStonesIsStoredAndShown()
		{
			Server.Seed.user.current_stamina = 10;
			OpenShopPage();
			Press(ShopMenu + "BtnRecoveryStamina");
			// Paying with free stones costs 5, taking 50 down to 45, and fills stamina from 10 to
			// 30.
			Press(Popup + "Contents/StaminaRecoveryView/BtnFreeStone");
			WaitFor(Label(Popup + "Contents/PopupContentsMessageView/Message", "Recover stamina for Magic stone x5?"));
			Press(Yes);
			WaitFor(Label(Dialog + "Message", "stamina_recovery_complete_dialog_message"));
			Assert.Contains(Label(Header + "Stamina/LabelCurrent", "30"), Screen);
			Assert.Contains(Label(Header + "FreeStone/Label", "45"), Screen);
			Assert.Equal(30, Server.User.current_stamina);
			Assert.Equal(45, Server.User.Amount("free_stone"));
		}

		[Fact]
		public void TooFewPaidStonesLeadToTheShopAndChangeNothing()
		{
			Server.Seed.user.current_stamina = 10;
			OpenShopPage();
			Press(ShopMenu + "BtnRecoveryStamina");
			// The 3 charge stones are too few, so the game offers the stone shop instead of
			// recovering stamina.
			Press(Popup + "Contents/StaminaRecoveryView/BtnChargeStone");
			WaitFor(Label(Popup + "Title", "popup_missing_charge_stone_title"));
			Press(Yes);
			WaitFor(Popup + "Contents/ShopAgeSelectView/BtnAdultAge [button]");
			Assert.Contains("GET /api/v1/shop/purchase_info.json 200", Server.Requests);
			// Only the purchase info was fetched: no recovery request was sent and stamina stays
			// at 10.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("stamina_recovery"));
			Assert.Equal(10, Server.User.current_stamina);
		}

		[Fact]
		public void BoxExpansionsAreStored()
		{
			OpenShopPage();
			Press(ShopMenu + "BtnExpandCharaBox");
			WaitFor(Label(Popup + "Contents/ExpandCharacterBoxView/BoxLimit", "max_character 50"));
			// The two expansions together cost 10 free stones, taking 50 down to 40, and grow the
			// boxes from 50 to 55 characters and to 25 friends.
			Press(Popup + "Contents/ExpandCharacterBoxView/BtnFreeStone");
			Press(Yes);
			WaitFor(Label(Dialog + "Message", "The box now holds 55 characters."));
			Press(Dialog + "Button/Grid/BtnPositive");
			Press(ShopMenu + "BtnExpandFriendBox");
			Press(Popup + "Contents/ExpandFriendBoxView/BtnFreeStone");
			Press(Yes);
			WaitFor(Label(Dialog + "Message", "You can now have 25 friends."));
			Assert.Equal(55, Server.User.max_character);
			Assert.Equal(25, Server.User.max_friend);
			Assert.Equal(40, Server.User.Amount("free_stone"));
		}

		[Fact]
		public void StonesSpentElsewhereGetTheServersRefusal()
		{
			OpenShopPage();
			// Empties the server's free stones after the page is shown, so the client still offers
			// the expansion, the server answers 400 and the limit stays 50.
			Server.User.AddItem("free_stone", -50);
			Press(ShopMenu + "BtnExpandCharaBox");
			Press(Popup + "Contents/ExpandCharacterBoxView/BtnFreeStone");
			Press(Yes);
			WaitFor(Label(Popup + "Contents/PopupContentsMessageView/Message", "Not enough Magic stone."));
			Assert.Contains("PUT /api/v1/profiles/vars/acards_possess_max_expand.json 400", Server.Requests);
			Assert.Equal(50, Server.User.max_character);
		}

		[Fact]
		public void StonePurchaseStaysUnpaid()
		{
			BuyFirstStoneProduct();
			WaitFor(Label(Dialog + "Message", "shop_dialog_message_purchase_failed"));
			// The store fails the purchase, so no payment is posted and the 3 charge stones stay.
			Assert.DoesNotContain(Server.Requests, x => x.Contains("/payment.json"));
			Assert.Equal(3, Server.User.Amount("charge_stone"));
			Press(Dialog + "Button/Grid/BtnPositive");
			WaitFor(ShopMenu + "BtnBuyStone [button]");
			Assert.Contains(Label(Header + "ChargeStone/Label", "3"), Screen);
		}

		[Fact]
		public void StorePaymentIsRefusedByTheServer()
		{
			// Makes the store report success so the client posts a payment that the server
			// refuses; the finally block restores the static flag so later tests get failing
			// purchases again.
			StandardPurchasingModule.TestPurchaseSucceeds = true;
			try
			{
				BuyFirstStoneProduct();
				WaitFor(Label(Popup + "Contents/PopupContentsMessageView/Message", "dialog_shop_message_payment_error"));
			}
			finally
			{
				StandardPurchasingModule.TestPurchaseSucceeds = false;
			}
			Assert.Contains("POST /api/v1/payment.json 400", Server.Requests);
			// The refused payment adds no charge stones.
			Assert.Equal(3, Server.User.Amount("charge_stone"));
		}
	}
}
