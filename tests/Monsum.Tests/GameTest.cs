using System;
using System.IO;
using System.Linq;
using App.Define;
using Server = Monsum.GameServer.GameServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Monsum.Tests
{
	// Runs the game as the player does: from src/ (Unity's project root), with its own persistent folder and,
	// where a job needs it, the game server's stand-in on a free port that the settings point at.
	public abstract class GameTest : IDisposable
	{
		protected readonly Server Server;
		/// <summary>
		/// A folder of its own per test, so no saved data carries over between tests.
		/// </summary>
		readonly string persistent = Path.Combine(Path.GetTempPath(), "monsum-" + Guid.NewGuid().ToString("N"));

		protected GameTest(bool withServer = true)
		{
			// Relative asset paths in the game resolve from src/.
			Environment.CurrentDirectory = SrcDir();
			Environment.SetEnvironmentVariable("MONSUM_PERSISTENT", persistent);
			Engine.Reset();
			PhotonNetwork.Reset();
			// A program starts with no popup open and no support users cached; a test before may have left them.
			typeof(App.Manager.PopupManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			App.Data.Cache.MonsumCache.CacheSupportUsers = null;
			if (withServer)
			{
				// Port 0 lets the system pick a free port; Server.Port gives the one chosen.
				Server = Server.Start(0);
				AppDefine.ApiUrlPrefix = AppDefine.AssetBundleUrlPrefix = "http://127.0.0.1:" + Server.Port;
				PhotonNetwork.PhotonServerSettings.ServerPort = Server.Port;
			}
		}

		public void Dispose()
		{
			Engine.Reset();
			if (Server != null) Server.Stop();
			// Best effort: a folder never created, or still held open, must not fail the test.
			try { Directory.Delete(persistent, true); } catch (IOException) { }
		}

		static string SrcDir()
		{
			// Walks up from the build folder; GetDirectoryName returns null past the root, which
			// ends the search.
			for (var dir = AppDomain.CurrentDomain.BaseDirectory; dir != null; dir = Path.GetDirectoryName(dir))
			{
				if (File.Exists(Path.Combine(dir, "src/Monsum.csproj"))) return Path.Combine(dir, "src");
			}
			throw new DirectoryNotFoundException("src/");
		}

		protected static string Screen { get { return Player.Screen(); } }

		// Runs frames until the screen shows `text`; fails with the screen after `maxFrames`.
		protected static void WaitFor(string text, int maxFrames = 1200)
		{
			for (int i = 0; i < maxFrames; i += 10)
			{
				if (Screen.Contains(text)) return;
				Engine.RunFrames(10);
			}
			// Fails with the whole screen, so the message shows where the game stood.
			Assert.True(false, "not on screen: " + text + "\n" + Screen);
		}

		// Waits for an object and taps it.
		protected static void Tap(string path, int maxFrames = 1200)
		{
			// The trailing space matches only this object's own line with its attributes, not a
			// child or a longer name that begins the same.
			WaitFor(path + " ", maxFrames);
			Player.Tap(path);
			// Two frames so the tap is handled before the next step reads the screen.
			Engine.RunFrames(2);
		}

		// Taps a button once it is shown enabled.
		protected static void Press(string path)
		{
			// Enabled means the object's own line is marked "[button]" and not "disabled".
			Func<bool> enabled = () => Screen.Split('\n').Any(x => x.StartsWith(path + " [") && x.Contains("[button]") && !x.Contains("disabled"));
			for (int i = 0; i < 1200 && !enabled(); i += 10) Engine.RunFrames(10);
			Assert.True(enabled(), "no enabled button " + path + "\n" + Screen);
			Player.Tap(path);
			Engine.RunFrames(2);
		}

		// The screen's lines with the n-th of same-named objects written as the first: a list's rows read together.
		protected static string[] Rows { get { return System.Text.RegularExpressions.Regex.Replace(Screen, "#[0-9]+", "").Split('\n'); } }

		/// <summary>
		/// Label("A/B", "x") gives A/B [label "x"], the form of a label's line on the screen.
		/// </summary>
		protected static string Label(string path, string text) { return path + " [label \"" + text + "\"]"; }

		// The app starts again on the same device: the notice, the title, and the download screen tapped.
		protected static void Relaunch()
		{
			Engine.Reset();
			// Unlike OpenTitle, no terms-of-use step is tapped here.
			Player.Start("TitleScene");
			Tap("TitleScene/UI Root/Container/PurcharseNoticeSceneView/TouchScreen");
			WaitFor("TitleSceneView/Container/TapToStart");
			Player.Tap("TitleScene/UI Root/Container/TitleSceneView/Container");
			WaitFor("DownloadSceneView/Container/DownloadStatusPanel/Container/TapScreen");
			Player.Tap("DownloadScene/UI Root/Container/DownloadSceneView/Container");
		}

		// From the start of the game to the title screen.
		protected static void OpenTitle()
		{
			Player.Start("TitleScene");
			Tap("TitleScene/UI Root/Container/PurcharseNoticeSceneView/TouchScreen");
			Tap("TitleScene/UI Root/Container/TermsOfUseSceneView/Container/Window/BtnPositive");
			WaitFor("TitleScene/UI Root/Container/TitleSceneView/Container/TapToStart");
		}

		// A new player: the title screen, a nickname, registration, then the home screen. Unless `newUser`, the server's user
		// is one whose tutorial is done and who had today's login bonus, so that the download step leads to the plain home.
		protected void Register(string name = "Tester", bool newUser = false)
		{
			if (!newUser)
			{
				// Both tutorial flags, since either unset leads somewhere other than the plain
				// home.
				Server.Seed.user.tutorial_battle_complete = Server.Seed.user.tutorial_complete = true;
				// Today in UTC, in the format the server stores; any other day makes the login
				// bonus due.
				Server.Seed.user.login_bonus_day = DateTime.UtcNow.ToString("yyyy-MM-dd");
			}
			OpenTitle();
			Player.Tap("TitleScene/UI Root/Container/TitleSceneView/Container");
			var view = "TitleScene/UI Root/Container/UserInfoUpdateSceneView/Container/Window/";
			WaitFor(view + "BtnSubmit");
			Player.Type(view + "InputField", name);
			Tap(view + "BtnSubmit");
			WaitFor("DownloadSceneView/Container/DownloadStatusPanel/Container/TapScreen");
			Player.Tap("DownloadScene/UI Root/Container/DownloadSceneView/Container");
		}
	}
}
