using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace Monsum.Tests
{
	// Two players on this machine, each a player program with its own persistent folder, meet in a room of the
	// Photon relay that the game server's stand-in serves, and play the multiplayer battle.
	public class MultiPlayTests : GameTest
	{
		/// <summary>
		/// Node paths are matched as substrings of the text the player program prints for its
		/// screen.
		/// </summary>
		const string Room = "StagePreparationScene/UI Root/Container/StagePreparationMultiRoomSceneView/";
		const string Battle = "BattleScene/UI Root/Container/BattleSceneView/";
		const string Units = "stage/maps/map_1/players_group/player_";

		// One player program (`mono Player.exe` from src/), driven by its commands as a person types them.
		sealed class Phone : IDisposable
		{
			readonly Process process;
			readonly StringBuilder output = new StringBuilder();
			/// <summary>
			/// A fresh folder per phone, 32 hex digits from the GUID, so the two players never
			/// share saved data.
			/// </summary>
			readonly string persistent = Path.Combine(Path.GetTempPath(), "monsum-" + Guid.NewGuid().ToString("N"));
			int marks;

			public Phone(int serverPort)
			{
				var info = new ProcessStartInfo("mono", "../stubs/Player/bin/Debug/net35/Player.exe TitleScene")
				{
					WorkingDirectory = Environment.CurrentDirectory,
					UseShellExecute = false,
					RedirectStandardInput = true,
					RedirectStandardOutput = true,
				};
				// Each program takes its persistent folder and the server's port from its
				// environment.
				info.EnvironmentVariables["MONSUM_PERSISTENT"] = this.persistent;
				info.EnvironmentVariables["MONSUM_SERVER_PORT"] = serverPort.ToString();
				this.process = new Process { StartInfo = info };
				// Lines arrive on another thread while Send reads the buffer, so both sides lock
				// it; the null of the stream's end adds only a line break.
				this.process.OutputDataReceived += (s, e) => { lock (this.output) this.output.AppendLine(e.Data); };
				this.process.Start();
				// Asynchronous reading can only begin once the process has started.
				this.process.BeginOutputReadLine();
			}

			// Sends the commands; waits until the program has run them and gives what they printed.
			public string Send(params string[] commands)
			{
				// The mark is a command the program does not know: its answer closes this batch's
				// output, and the count keeps each mark unique.
				string mark = "mark" + ++this.marks, done = "unknown command: " + mark;
				int start;
				// The offset is taken before anything is written, so the batch's output is never
				// missed and older output never counts.
				lock (this.output) start = this.output.Length;
				foreach (var command in commands.Concat(new[] { mark })) this.process.StandardInput.WriteLine(command);
				this.process.StandardInput.Flush();
				// Polls every 5 ms, for at most two minutes.
				for (var until = DateTime.UtcNow.AddMinutes(2); DateTime.UtcNow < until; Thread.Sleep(5))
				{
					lock (this.output)
					{
						var text = this.output.ToString(start, this.output.Length - start);
						// Only the text before the mark's answer belongs to the sent commands.
						if (text.Contains(done)) return text.Substring(0, text.IndexOf(done));
					}
					// A program that died fails at once instead of waiting out the two minutes.
					Assert.False(this.process.HasExited, "the player stopped");
				}
				throw new TimeoutException("no answer to " + string.Join(", ", commands));
			}

			public string Screen { get { return this.Send("screen"); } }

			public bool Shows(string text) { return this.Screen.Contains(text); }

			public void Dispose()
			{
				// Kill only a program still running; the wait is bounded to 5 seconds.
				if (!this.process.HasExited) this.process.Kill();
				this.process.WaitForExit(5000);
				// A folder the program never created throws a DirectoryNotFoundException, an
				// IOException, and is ignored.
				try { Directory.Delete(this.persistent, true); } catch (IOException) { }
			}
		}

		// Runs 20 frames on A and `framesB` on B side by side, as two phones run at once.
		static void Frames(Phone a, Phone b, int framesB = 20)
		{
			// Send blocks, so B runs on its own thread while A runs here; the Join keeps the next
			// round from starting before both finish.
			var other = new Thread(() => b.Send("frames " + framesB));
			other.Start();
			a.Send("frames 20");
			other.Join();
		}

		// Runs frames on both programs until `done`; fails after `rounds`.
		static void Together(Phone a, Phone b, Func<bool> done, int rounds = 200, int framesB = 20)
		{
			// `done` is checked before every round, so a state already reached costs no frames.
			for (int i = 0; i < rounds && !done(); i++) Frames(a, b, framesB);
			Assert.True(done(), "not reached in " + rounds + " rounds\nA:\n" + a.Screen + "\nB:\n" + b.Screen);
		}

		static void WaitFor(Phone phone, string text)
		{
			// At most 100 batches of 20 frames, 2000 frames in all.
			for (int i = 0; i < 100 && !phone.Shows(text); i++) phone.Send("frames 20");
			Assert.True(phone.Shows(text), "not on screen: " + text + "\n" + phone.Screen);
		}

		static void Tap(Phone phone, string path)
		{
			// A line counts only as the exact path or the path followed by its bracketed
			// attributes, so a parent path never matches one of its children.
			Func<bool> shown = () => phone.Screen.Split('\n').Any(x => x == path || x.StartsWith(path + " ["));
			for (int i = 0; i < 100 && !shown(); i++) phone.Send("frames 20");
			Assert.True(shown(), "not on screen: " + path + "\n" + phone.Screen);
			// Two frames let the tap take effect before the next step.
			phone.Send("tap " + path, "frames 2");
		}

		// From the title to the home: a typed nickname, registration, the download screen, the news closed.
		static void Register(Phone phone, string name)
		{
			Tap(phone, "TitleScene/UI Root/Container/PurcharseNoticeSceneView/TouchScreen");
			Tap(phone, "TitleScene/UI Root/Container/TermsOfUseSceneView/Container/Window/BtnPositive");
			WaitFor(phone, "TitleScene/UI Root/Container/TitleSceneView/Container/TapToStart");
			Tap(phone, "TitleScene/UI Root/Container/TitleSceneView/Container");
			var view = "TitleScene/UI Root/Container/UserInfoUpdateSceneView/Container/Window/";
			WaitFor(phone, view + "BtnSubmit");
			phone.Send("type " + view + "InputField " + name);
			Tap(phone, view + "BtnSubmit");
			// The path starts mid-way, which the substring match allows.
			WaitFor(phone, "DownloadSceneView/Container/DownloadStatusPanel/Container/TapScreen");
			Tap(phone, "DownloadScene/UI Root/Container/DownloadSceneView/Container");
			Tap(phone, "PopupView/Container/BtnClose");
		}

		// The active unit `unit` (1 to 4) on the screen of its player, who pulls it toward `to` from the screen's middle.
		static void Shoot(Phone a, Phone b, Phone shooter, int unit, string to)
		{
			// The marker of `unit` on the shooter's screen means the turn is its own.
			Together(a, b, () => shooter.Shows(Units + unit + "/_graphicController/unitEffects/center/active_player001"));
			// Three more rounds pass before the pull.
			for (int i = 0; i < 3; i++) Frames(a, b);
			// The drag starts at 320 568, the screen's middle, and ends at `to`.
			shooter.Send("drag 320 568 " + to + " " + Battle + "pull_touch");
		}

		[Fact]
		public void TwoPlayersMeetInARoomAndWinTheMultiplayBattleTogether()
		{
			// Register's taps lead from the title straight to the home, so the tutorials are
			// seeded as done and the login bonus day as today's UTC date in yyyy-MM-dd.
			Server.Seed.user.tutorial_battle_complete = Server.Seed.user.tutorial_complete = true;
			Server.Seed.user.login_bonus_day = DateTime.UtcNow.ToString("yyyy-MM-dd");
			using (var a = new Phone(Server.Port))
			using (var b = new Phone(Server.Port))
			{
				// Both register at once; the Join makes sure both are home before the room steps.
				var bRegisters = new Thread(() => Register(b, "Bob"));
				bRegisters.Start();
				Register(a, "Alice");
				bRegisters.Join();

				// A opens a room from the first stage's preparation; B finds it by the room search and joins with a deck.
				Tap(a, "MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest");
				Tap(a, "MainScene/UI Root/Container/QuestSelectSceneView/Normal/Scroll/Table/1");
				Tap(a, "MainScene/UI Root/Container/StageSelectSceneView/Container/Scroll/Table/1");
				Tap(a, "MainScene/UI Root/Container/MultiPlaySelectMenuView/Panel/MultiMenu/Host/BtnMulti");
				Tap(a, "StagePreparationScene/UI Root/Container/StagePreparationSceneView/Panel/Multi/BtnSecretCode");
				// A's own row shows that the room is open before B searches for it.
				WaitFor(a, Room + "Grid/StagePreparationMultiPlayerRowView/Container/PlayerName [label \"Alice\"]");
				Tap(b, "MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnMulti");
				Tap(b, "MainScene/UI Root/Container/MultiPlaySelectMenuView/Panel/MultiMenu/Guest/BtnRoomSearch");
				var row = "StagePreparationScene/UI Root/Container/StagePreparationMultiRoomSelectSceneView/Scroll/Table/StagePreparationMultiRoomRowView/Container/";
				WaitFor(b, row + "PlayerName [label \"Alice\"]");
				Assert.Contains(row + "MemberCount [label \"1/4\"]", b.Screen);
				Tap(b, row + "Background");
				WaitFor(b, Room + "StageNameTitle/Name [label \"Meadow 1\"]");
				Tap(b, Room + "PanelPartySelect/Container/BtnSelect");

				// Both rooms show both players; A's Go starts the battle in both.
				Together(a, b, () => a.Shows(Room + "BtnGrid/BtnGo [button]"));
				foreach (var phone in new[] { a, b })
				{
					var rows = phone.Screen;
					Assert.Contains(Room + "Grid/StagePreparationMultiPlayerRowView/Container/PlayerName [label \"Alice\"]", rows);
					// B's row is the second row, "#2", on both screens.
					Assert.Contains(Room + "Grid/StagePreparationMultiPlayerRowView#2/Container/PlayerName [label \"Bob\"]", rows);
				}
				Tap(a, Room + "BtnGrid/BtnGo");
				Tap(a, "DialogView/Container/Button/Grid/BtnPositive");
				// The two phones never run in step: until the first turn shows on both, the guest's runs three times as fast.
				var first = Units + "1/_graphicController/unitEffects/center/active_player001";
				Together(a, b, () => a.Shows(first) && b.Shows(first), framesB: 60);

				// A's three units take their turns, the first aimed at the enemy (B sees its damage), two aside;
				// then B's unit: its shot fells the enemy and both win.
				Shoot(a, b, a, 1, "292 483");
				// The damage label on B's screen shows that the hit reached the guest.
				Together(a, b, () => b.Shows("BattleScene/UnitsUI/quest_enemy(Clone)/damage_label(Clone)"));
				Shoot(a, b, a, 2, "410 568");
				Shoot(a, b, a, 3, "410 568");
				Shoot(a, b, b, 4, "349 483");
				Together(a, b, () => a.Shows(Battle + "BattleUIMenusManager/win_ui") && b.Shows(Battle + "BattleUIMenusManager/win_ui"));
				foreach (var phone in new[] { a, b }) phone.Send("tap " + Battle + "BattleUIMenusManager/win_ui");
				Together(a, b, () => a.Shows("BattleResultScene/UI Root/Container/BattleResult1SceneView") && b.Shows("BattleResultScene/UI Root/Container/BattleResult1SceneView"));
			}
			// Only the host sends the multiplayer preparation, once, while each player sends its
			// own result: 2.
			Assert.Equal(1, Server.Requests.Count(x => x == "POST /api/v2/quest/stages/preparation_multi_play.json 200"));
			Assert.Equal(2, Server.Requests.Count(x => x == "POST /api/v1/quest/stages/result.json 200"));
		}
	}
}
