using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Monsum.Tests
{
	public class HomeTests : GameTest
	{
		[Fact]
		public void NewPlayerRegistersAndReachesHome()
		{
			Register("Tester");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Assert.Equal("Tester", Server.User.name);
			Assert.Contains("POST /api/v1/users/registration.json 200", Server.Requests);
			Assert.Contains("GET /api/v4/home.json 200", Server.Requests);
		}

		[Fact]
		public void DownloadStepFetchesAndKeepsTheListedBundles()
		{
			Register("Tester");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			var kept = Path.Combine(Application.persistentDataPath, "downloaded");
			// One file kept per character bundle.
			Assert.Equal(new[] { "c0135", "e0001", "m0001", "z0004" }, Directory.GetFiles(Path.Combine(kept, "character")).Select(Path.GetFileName).OrderBy(x => x));
			Assert.Equal(6, Directory.GetFiles(Path.Combine(kept, "item")).Length);
			Assert.True(File.Exists(Path.Combine(kept, "other/home")));
			Assert.Contains("GET /Android/character/z0004 200", Server.Requests);

			// A second start finds them kept and downloads none again.
			TutorialTests.Restart();
			// Fetched on the first start only.
			Assert.Single(Server.Requests, x => x.StartsWith("GET /Android/character/z0004 "));
			// The bundle list is fetched on every start.
			Assert.Equal(2, Server.Requests.Count(x => x.StartsWith("GET /AssetBundleData.json")));
		}

		// The nickname window's own checks, before any request: an empty name is cleared, blanks and a name over nine
		// letters get the game's dialogs.
		[Fact]
		public void NicknameEmptyBlankOrTooLongIsRefusedWithoutARequest()
		{
			OpenTitle();
			Player.Tap("TitleScene/UI Root/Container/TitleSceneView/Container");
			var view = "TitleScene/UI Root/Container/UserInfoUpdateSceneView/Container/Window/";
			WaitFor(view + "BtnSubmit");
			foreach (var name in new[] { "", "   ", "Tenletters" })
			{
				Player.Run("type " + view + "InputField \"" + name + "\"", Console.Out);
				Engine.RunFrames(60); // the submit button takes one tap a second
				Tap(view + "BtnSubmit");
				Engine.RunFrames(30);
				if (name == "") Assert.DoesNotContain("DialogView", Screen);
				else
				{
					Assert.Contains(Label("DialogView/Container/Message", name == "   " ? "dialog_message_user_name_no_inputed" : "Use 9 characters or fewer."), Screen);
					Tap("DialogView/Container/Button/Grid/BtnPositive");
				}
			}
			Assert.DoesNotContain(Server.Requests, x => x.Contains("registration"));
		}

		// Sent to the background with stamina below full, the app schedules the stamina-full notification for when the
		// last point comes back (20 of 30, a point each 300 s, the next one in a whole interval); back, it cancels it.
		[Fact]
		public void PauseSchedulesTheStaminaFullNotificationAndResumeCancelsIt()
		{
			Server.Seed.user.current_stamina = 20;
			Register("Tester");
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			// Only calls made from the pause on are looked at.
			int before = AndroidJavaObject.Calls.Count;
			Player.Run("pause", Console.Out);
			var scheduled = AndroidJavaObject.Calls.Skip(before).Single(x => x.Contains(".setLocalNotification(0, "));
			Assert.StartsWith("jp.co.garnolia.android.unity.NotificationUtil.setLocalNotification(0, app_name, local_notification_message_stamina_full, ", scheduled);
			// 10 missing points at 300 s each give 3000 s; the lower bound allows for seconds
			// already passed.
			Assert.InRange(int.Parse(scheduled.Substring(scheduled.LastIndexOf(' ') + 1).TrimEnd(')')), 2990, 3000);
			Player.Run("resume", Console.Out);
			// The same notification id 0 as scheduled.
			Assert.Equal("jp.co.garnolia.android.unity.NotificationUtil.cancelLocalNotification(0)", AndroidJavaObject.Calls.Last());
		}
	}
}
