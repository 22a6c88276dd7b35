/*
 * Drives the game's character menu by taps and checks both the screen dump and the test server:
 * selling, locking, deck editing, combining, job change and the box's filter and sort. Every test
 * opens the menu, some after changing the seed first, then taps paths as they appear in the dump
 * and waits on labels before asserting on the logged requests and on the server's user. TapIcon
 * turns a character id into the path of its icon by reading each active icon's character through
 * reflection, so tests pick characters by id while the taps still go by place in the list. Tap
 * here hides the inherited one: it first waits for the path and for the fade to end.
 */
using System;
using System.Linq;
using App.View.Character.Common;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class CharacterTests : GameTest
	{
		/// <summary>
		/// Prefix of the menu's buttons; the tests append a button name such as BtnSellChara.
		/// </summary>
		const string Menu = "MainScene/UI Root/Container/HomeSceneView/Container/Character/Menu/Grid/";

		// From the start to the character menu of the home screen.
		void OpenCharacterMenu()
		{
			Register("Tester");
			// 2400 frames is twice Tap's default of 1200.
			Tap("PopupView/Container/BtnClose", 2400); // the news of the first visit
			WaitFor("GlobalFooter/BtnCharacter [button]", 2400); // enabled once the home's characters have run in
			Tap("GlobalMenuController/Container/GlobalFooter/BtnCharacter");
		}

		// Waits for the object and for the scene's fade to end (the fade holds the touches).
		static void Settle(string path, int maxFrames = 1200)
		{
			WaitFor(path, maxFrames);
			// Polls in steps of 5 frames while the dump still lists the fade object itself; the
			// trailing newline keeps its children's lines from matching. With the default 1200 the
			// loop gives up after 240 checks and the tap goes ahead anyway.
			for (int i = 0; i < maxFrames && Screen.Contains("/UI Root/Fade\n"); i += 5) Engine.RunFrames(5);
		}

		/// <summary>
		/// The new modifier hides the inherited Tap, so every Tap call in this class settles first
		/// and then runs 2 frames after the tap before returning.
		/// </summary>
		static new void Tap(string path, int maxFrames = 1200)
		{
			Settle(path, maxFrames);
			Player.Tap(path);
			Engine.RunFrames(2);
		}

		/// <summary>
		/// Path of the first icon in the list; later icons appear with a "#n" suffix, which TapIcon
		/// and WaitForIcons build on.
		/// </summary>
		const string Icon = "ViewCacheController/CharacterSelectScrollView/Scroll/Table/CharacterListIconView";

		// Taps the icon of the box that shows the character `id`: the n-th icon of the list.
		static void TapIcon(int id)
		{
			// The trailing " [" waits for the first icon's own line with its attributes, not for
			// lines of its children, which go on with "/".
			Settle(Icon + " [");
			var table = GameObject.Find(Icon).transform.parent;
			// Keeps only the active children named CharacterListIconView, in sibling order, so n
			// counts only the icons that are active.
			var icons = Enumerable.Range(0, table.childCount).Select(i => table.GetChild(i).gameObject).Where(x => x.activeSelf && x.name == "CharacterListIconView").ToList();
			// FindIndex is 0-based and gives -1 when no icon carries the id, which makes n 0 and
			// the path end in "#0". Example: the id's icon is third, so index 2, n 3 and path Icon
			// + "#3"; the first icon, n 1, takes the bare path.
			int n = icons.FindIndex(x => IdOf(x.GetComponent<CharacterListIconView>()) == id) + 1;
			Tap(n == 1 ? Icon : Icon + "#" + n);
		}

		static int IdOf(CharacterListIconView icon)
		{
			// Reads the icon's non-public UserCharacterInfo property and then its public id field
			// by reflection; if info is null, GetType throws.
			var info = typeof(CharacterListIconView).GetProperty("UserCharacterInfo", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(icon, null);
			return (int)info.GetType().GetField("id").GetValue(info);
		}

		const string Sell = "MainScene/UI Root/Container/CharacterSellSelectSceneView/Container/OperationPanel/";

		/// <summary>
		/// Counts the rows that begin with Icon directly followed by " [".
		/// </summary>
		static int IconCount { get { return Rows.Count(x => x.StartsWith(Icon + " [")); } }

		[Fact]
		public void SoldCharacterLeavesTheBoxForMedals()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnSellChara");
			// Character 4 is picked; the count then reads 1 of 10 and the conversion view shows 2
			// bronze medals.
			TapIcon(4);
			WaitFor(Sell + "SelectCountBackground/Label [label \"character_select_count  1/10\"]");
			WaitFor(Sell + "MedalConversionView/Bronze/EndCount [label \"2\"]");
			Tap(Sell + "BtnSubmit");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor("DialogView/Container/Message [label \"Characters sold: 1\"]");
			// Possession drops from four to 3 of 50.
			WaitFor(Sell + "Possession/Value [label \"character_possession    3/  50\"]");
			Assert.Equal(3, IconCount);
			// Each request line holds method, path and status; the sale goes out as a DELETE.
			Assert.Contains("DELETE /api/v1/fireball/discard_sell.json 200", Server.Requests);
			Assert.Null(Server.User.Character(4));
			// With TwoCharactersChosenByPlaceAreSoldTogether's 34 for two copies of character 4,
			// this 32 fits a start of 30 plus 2 bronze per sold character.
			Assert.Equal(32, Server.User.Amount("medal_bronze"));
		}

		[Fact]
		public void TwoCharactersChosenByPlaceAreSoldTogether()
		{
			// The JSON round trip builds a new entry with character 4's fields, and only the id is
			// then changed.
			var second = Newtonsoft.Json.Linq.JObject.FromObject(Server.Seed.user.characters.First(x => x.id == 4));
			second["id"] = 5; // a second Cinder outside the decks
			Server.Seed.user.characters.Add(second.ToObject<Monsum.GameServer.UserCharacterInfo>());
			OpenCharacterMenu();
			Tap(Menu + "BtnSellChara");
			TapIcon(4); // the two characters outside the decks, each by its place in the list
			TapIcon(5);
			WaitFor(Sell + "SelectCountBackground/Label [label \"character_select_count  2/10\"]");
			Tap(Sell + "BtnSubmit");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor("DialogView/Container/Message [label \"Characters sold: 2\"]");
			// The seed's four plus the copy make five; less the two sold, that leaves 3.
			Assert.Equal(3, IconCount);
			Assert.Null(Server.User.Character(4));
			Assert.Null(Server.User.Character(5));
			// 30 at the start plus 2 for each of the two sold characters gives 34.
			Assert.Equal(34, Server.User.Amount("medal_bronze"));
		}

		[Fact]
		public void DeckMemberCannotBeSelectedForSale()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnSellChara");
			// Character 1 is in deck 0, which holds 1, 2 and 3 per the deck tests, so the tap
			// selects nothing.
			TapIcon(1);
			// Gives the tap 30 frames first, since the count already reads 0 of 10 before the tap
			// and the wait would pass at once.
			Engine.RunFrames(30);
			WaitFor(Sell + "SelectCountBackground/Label [label \"character_select_count  0/10\"]");
			WaitFor(Sell + "BtnSubmit [button disabled]");
			Assert.NotNull(Server.User.Character(1));
		}

		[Fact]
		public void LockedInTheDetailThenRefusedForSale()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnCharaBox");
			TapIcon(4);
			var detail = "MainScene/UI Root/Container/CharacterDetailSceneView/Container/";
			WaitFor(detail + "Header/Name [label \"Zephyr\"]");
			Tap(detail + "BtnLock");
			WaitFor(detail + "BtnLock/Sprite [sprite ico_lock]");
			// The lock goes to the server as a PUT on character 4's lock path.
			Assert.Contains("PUT /api/v1/fireball/acardships/4/lock.json 200", Server.Requests);
			Assert.True(Server.User.Character(4).lock_flag);
			// The first back returns from the detail to the box, the second from the box to the
			// menu.
			Tap("GlobalMenuController/Container/GlobalFooter/BtnBack");
			WaitFor("CharacterSelectScrollView/Scroll/Table/CharacterListIconView [");
			Tap("GlobalMenuController/Container/GlobalFooter/BtnBack");
			Tap(Menu + "BtnSellChara");
			TapIcon(4);
			// As with the deck member, the count reads 0 before the tap, so the tap gets 30 frames
			// before the check.
			Engine.RunFrames(30);
			WaitFor(Sell + "SelectCountBackground/Label [label \"character_select_count  0/10\"]");
			Assert.NotNull(Server.User.Character(4));
		}
	
		[Fact]
		public void EditedDeckTakesTheChosenCharacter()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnEditDeck");
			var deck = "MainScene/UI Root/Container/EditDeckSceneView/";
			// 1400 is the deck's total HP of 500, 480 and 420 (the HP sort's values). Swapping the
			// 500 leader for character 4's 1500 gives 1400 - 500 + 1500 = 2400.
			WaitFor(deck + "Header/LabelTotalHp [label \"1400\"]");
			Tap(deck + "Deck/ScrollView/Container/0/Container/DeckMemberView(Clone)/CharacterIcon"); // the leader
			TapIcon(4);
			WaitFor("PopupView/Container/Contents/DeckMemberChangeConfirmView/AfterCharacterStatus/HP [label \"1500\"]");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(deck + "Header/LabelTotalHp [label \"2400\"]");
			Assert.Contains("PUT /api/v1/fireball/deck_member.json 200", Server.Requests);
			// Character 4 takes the leader's place and the other two members keep theirs.
			Assert.Equal(new[] { 4, 2, 3 }, Server.User.decks[0].user_character_info_ids);
		}

		[Fact]
		public void MemberChosenForAnotherPlaceSwapsPlaces()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnEditDeck");
			var deck = "MainScene/UI Root/Container/EditDeckSceneView/";
			WaitFor(deck + "Header/LabelTotalHp [label \"1400\"]");
			Tap(deck + "Deck/ScrollView/Container/0/Container/DeckMemberView(Clone)/CharacterIcon");
			// Character 3 is already in deck 0, so choosing it for the leader's place swaps it
			// with member 1 rather than adding it.
			TapIcon(3);
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(deck + "Deck/ScrollView/Container/0/Container/DeckMemberView(Clone)/CharacterIcon/CharacterIconView/Job/Label [label \"Clr\"]");
			Assert.Equal(new[] { 3, 2, 1 }, Server.User.decks[0].user_character_info_ids);
			// The total stays 1400 because the same three members only change places.
			WaitFor(deck + "Header/LabelTotalHp [label \"1400\"]");
		}

		[Fact]
		public void CombinedMaterialFeedsTheBase()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnSynthesis");
			// Character 1 is the base, chosen first; character 4 is added as the material on the
			// confirm screen.
			TapIcon(1);
			var confirm = "MainScene/UI Root/Container/SynthesisConfirmSceneView/Container/";
			Tap(confirm + "BtnAddMaterial");
			TapIcon(4);
			WaitFor("SynthesisSelectSceneView/Container/OperationPanel/PlusLevel/ValueTo [label \"→  [00ff00]2[-]\"]");
			Tap("MainScene/UI Root/Container/SynthesisSelectSceneView/Container/OperationPanel/BtnOK");
			Tap(confirm + "BtnSubmit");
			var result = "MainScene/UI Root/Container/SynthesisResultSceneView/Container/";
			WaitFor(result + "BaseCharacterContainer/SynthesisBaseCharacterView/Name [label \"Zephyr\"]");
			WaitFor(result + "BaseCharacterContainer/SynthesisBaseCharacterView/Status/HP/Plus [label \"[ff0000](+10)[-]\"]"); // the level-up step
			Assert.Contains(result + "UpEffect/LevelUpLogo\n", Screen);
			Assert.Contains(result + "BaseCharacterContainer/SynthesisBaseCharacterView/Status/PhysicsAttack [label \"102\"]", Screen);
			Assert.Contains("PUT /api/v1/fireball/combine.json 200", Server.Requests);
			Assert.Null(Server.User.Character(4));
			var c = Server.User.Character(1);
			// Level 2 with 100 exp, HP 510 as 500 plus the +10 shown, and attack 102 as on screen.
			Assert.Equal(new[] { 2, 100, 510, 102, 41, 82, 51 }, new[] { c.level, c.exp, c.hit_point, c.physical_attack, c.magic_attack, c.physical_defense, c.magic_defense });
			Tap("GlobalMenuController/Container/GlobalFooter/BtnBack");
			// Four before the combine, less the material 4, leave 3.
			WaitFor("CharacterBoxSceneView/Container/FooterPanel/Possession/Value [label \"   3/  50\"]");
			WaitFor("CharacterListIconView/Status [label \"character_status_level2\"]");
			Assert.Equal(3, IconCount);
			Tap("GlobalMenuController/Container/GlobalFooter/BtnBack");
			// Reopens the box and the detail to see that the new HP of 510 is shown there too.
			Tap(Menu + "BtnCharaBox");
			TapIcon(1);
			WaitFor("CharacterDetailSceneView/Container/ContainerScroll/Scroll/UIWrap/0/Character/Status/HP [label \"510\"]");
		}

		[Fact]
		public void ModelTurnsToTheTapAfterACombineWithoutALevelUp()
		{
			OpenCharacterMenu();
			// Set on the server's user after the menu opens, giving material 4 only 10 exp, which
			// the result then shows as current exp.
			Server.User.Character(4).obtain_exp = 10;
			Tap(Menu + "BtnSynthesis");
			TapIcon(1);
			Tap("MainScene/UI Root/Container/SynthesisConfirmSceneView/Container/BtnAddMaterial");
			TapIcon(4);
			Tap("MainScene/UI Root/Container/SynthesisSelectSceneView/Container/OperationPanel/BtnOK");
			Tap("MainScene/UI Root/Container/SynthesisConfirmSceneView/Container/BtnSubmit");
			var result = "MainScene/UI Root/Container/SynthesisResultSceneView/Container/";
			WaitFor(result + "BaseCharacterContainer/SynthesisBaseCharacterView/Exp/Current [label \"synthesis_current_exp_label: 10\"]");
			WaitFor(result + "BtnSkip/Label [label \"btn_ok\"]"); // the model has run in, with no level to gain
			Tap(result + "CharacterModel");
			Engine.RunFrames(10); // the button's click comes 0.05 s after the tap
			// Reads the controller's non-public currentAnimationType by reflection; after the tap
			// it must be the win motion.
			var motion = GameObject.Find(result + "CharacterModel").GetComponentInChildren<App.Scene.Battle.Unit.UnitAnimationController>();
			Assert.Equal(App.Define.Battle.MotionName.Win, typeof(App.Scene.Battle.Unit.UnitAnimationController)
				.GetField("currentAnimationType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(motion));
		}

		[Fact]
		public void CombineOfAGoneBaseRefreshesTheBoxFromTheServer()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnSynthesis");
			TapIcon(3);
			var confirm = "MainScene/UI Root/Container/SynthesisConfirmSceneView/Container/";
			Tap(confirm + "BtnAddMaterial");
			TapIcon(4);
			Tap("MainScene/UI Root/Container/SynthesisSelectSceneView/Container/OperationPanel/BtnOK");
			Server.User.characters.RemoveAll(x => x.id == 3); // sold on another device
			Tap(confirm + "BtnSubmit");
			// The server answers the combine with 404 and this message for the missing base 3.
			WaitFor("PopupView/Container/Contents/PopupContentsMessageView/Message [label \"No character 3 in the box.\"]");
			Tap("PopupView/Container/Button/Grid/BtnPositive"); // cancel
			WaitFor("CharacterBoxSceneView/Container/FooterPanel/Possession/Value [label \"   3/  50\"]");
			// The seed's four less the removed base 3 leave three, and material 4 stays since the
			// combine failed.
			Assert.Equal(3, IconCount);
			Assert.Contains("PUT /api/v1/fireball/combine.json 404", Server.Requests);
			Assert.Contains("GET /api/v1/fireball/user_character_infos.json 200", Server.Requests);
			Assert.NotNull(Server.User.Character(4));
		}

		/// <summary>
		/// Prefix of the first job row on the job selection screen.
		/// </summary>
		const string JobSelection = "MainScene/UI Root/Container/JobChangeJobSelectSceneView/Container/Scroll/ScrollView/Table/JobSelectionView/";

		[Fact]
		public void JobChangeSpendsTheMaterialsForTheNextJob()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnJobChange");
			TapIcon(4); // the seed's fighter at its last level
			WaitFor(JobSelection + "JobName [label \"Axe warrior\"]");
			// No mask over the job for character 4, whereas JobChangeWaitsForTheLastLevel finds
			// one for character 1.
			Assert.DoesNotContain(JobSelection + "DisableMask", Screen);
			Tap(JobSelection + "BtnSelect");
			Tap("MainScene/UI Root/Container/JobChangeConfirmSceneView/Container/BtnSubmit");
			Tap("PopupView/Container/Button/Grid/BtnPositive"); // the skills compared
			WaitFor("PopupView/Container/Title [label \"job_change_popup_title_final_answer\"]");
			// Polls every 5 frames, for up to 600, until at most one popup title is left in the
			// dump, so the next tap reaches the final popup's button.
			for (int i = 0; i < 600 && Screen.Split('\n').Count(x => x.StartsWith("PopupView/Container/Title")) > 1; i += 5) Engine.RunFrames(5); // the first popup closes
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			Tap("MainScene/UI Root/Container/JobChangeAnimationSceneView/Container"); // skips the animation
			WaitFor("DialogView/Container/Message [label \"job_change_dialog_result_message\"]");
			WaitFor("CharacterDetailSceneView/Container/Header/Name [label \"Zephyr Axe\"]");
			Assert.Contains("PUT /api/v1/fireball/job_change.json 200", Server.Requests);
			// The level goes back to 1 after the change.
			WaitFor("CharacterDetailSceneView/Container/ContainerScroll/Scroll/UIWrap/0/Character/CharacterModel/LevelLavel [label \"Lv:1\"]");
			Assert.Contains("CharacterDetailSceneView/Container/ContainerScroll/Scroll/UIWrap/0/Character/Status/HP [label \"650\"]", Screen);
			var c = Server.User.Character(4);
			Assert.Equal("z0004_02_v01", c.character_key);
			Assert.Equal(new[] { 1, 0, 650, 130, 50, 100, 60 }, new[] { c.level, c.exp, c.hit_point, c.physical_attack, c.magic_attack, c.physical_defense, c.magic_defense });
			// Each of the four materials ends at 1.
			foreach (var item in new[] { "proof_fighter", "crystal_fire", "jewel_red", "book_fighter" }) Assert.Equal(1, Server.User.Amount(item));
		}

		[Fact]
		public void JobChangeWaitsForTheLastLevel()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnJobChange");
			TapIcon(1);
			WaitFor(JobSelection + "JobName [label \"Axe warrior\"]");
			WaitFor(JobSelection + "DisableMask");
			// Joins the request lines so one substring check covers every request: no job change
			// was sent.
			Assert.DoesNotContain("job_change.json", string.Join("\n", Server.Requests));
		}

		[Fact]
		public void UnlockedInTheDetail()
		{
			// The seed marks character 4 as locked before the menu opens, so the box shows the
			// lock view on an icon.
			Server.Seed.user.characters.First(x => x.id == 4).lock_flag = true;
			OpenCharacterMenu();
			Tap(Menu + "BtnCharaBox");
			WaitFor("/CharacterIconLockView");
			TapIcon(4);
			var detail = "MainScene/UI Root/Container/CharacterDetailSceneView/Container/";
			WaitFor(detail + "BtnLock/Sprite [sprite ico_lock]");
			Tap(detail + "BtnLock");
			WaitFor(detail + "BtnLock/Sprite [sprite ico_unlock]");
			Assert.Contains("PUT /api/v1/fireball/acardships/4/unlock.json 200", Server.Requests);
			Assert.False(Server.User.Character(4).lock_flag);
		}

		// Waits until the box shows these icons in this order, each as the status the sort shows and the job: "500 Fig".
		static void WaitForIcons(params string[] expected)
		{
			// Matches each icon's Status and Job/Label rows, with or without the "#n" suffix.
			var icon = new System.Text.RegularExpressions.Regex(@"^ViewCacheController/CharacterSelectScrollView/Scroll/Table/CharacterListIconView(#\d+)?/(Status|Job/Label) \[");
			Func<string[]> icons = () =>
			{
				// Takes the text between the first pair of double quotes of each matched row.
				var texts = Screen.Split('\n').Where(x => icon.IsMatch(x)).Select(x => x.Split('"')[1]).ToArray();
				// Pairs the texts in dump order, status then job: "500", "Fig", "480", "Clr" give
				// "500 Fig" and "480 Clr"; an odd last text is dropped.
				return Enumerable.Range(0, texts.Length / 2).Select(i => texts[2 * i] + " " + texts[2 * i + 1]).ToArray();
			};
			// Retries every 10 frames for up to 600 frames, then asserts once more so a mismatch
			// fails showing both lists.
			for (int i = 0; i < 600 && !icons().SequenceEqual(expected); i += 10) Engine.RunFrames(10);
			Assert.Equal(expected, icons());
		}

		[Fact]
		public void BoxFiltersByRoleAndSortsByHitPoints()
		{
			OpenCharacterMenu();
			Tap(Menu + "BtnCharaBox");
			var header = "ViewCacheController/CharacterSelectScrollView/Panel/Header/CharacterFilterSortHeaderView/";
			// The box opens sorted by role.
			WaitFor(Label(header + "Sort/Label", "character_sort_type_role_label"));
			Tap(header + "Filter/RollType/Attacker");
			// Under the role sort the status shows levels; the Attacker filter leaves two
			// fighters, at levels 1 and 30.
			WaitForIcons("character_status_level1 Fig", "character_status_level30 Fig");
			Tap(header + "Filter/RollType/All");
			Tap(header + "Sort/Btn");
			Tap("PopupView/Container/Contents/CharacterFilterSortPopupView(Clone)/Sort/HitPoint");
			Tap("PopupView/Container/Button/Grid/BtnPositive");
			WaitFor(Label(header + "Sort/Label", "character_sort_type_hp_label"));
			// Under the HP sort the status shows hit points, highest first.
			WaitForIcons("1500 Fig", "500 Fig", "480 Clr", "420 Mag");
		}
	}
}
