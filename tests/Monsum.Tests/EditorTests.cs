/*
 * Drives the editor's menu items and inspector handlers through the player's call command, then
 * checks what they leave on disk or on screen. Each test that rewrites a project file reads it
 * first and writes it back in a finally block, so a failed assertion leaves the working copy as it
 * was. The server-switch test and the CSV check start fresh runs with Engine.Reset and
 * Player.Start. The server-switch test also clears ServerSettings' private static fields by
 * reflection, so its second run begins with no server chosen. The stage and viewer tests compare
 * screen dumps taken before and after a step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using App.Build;
using Tools.StageCreator;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Monsum.Tests
{
	// The editor's menus and inspector buttons, called from the player as the editor calls them.
	public class EditorTests : GameTest
	{

		/// <summary>
		/// Prefixes "call " so the player invokes the named method; any words after the name, as in
		/// "OnBtnEnterKeyClick true", go along as arguments, and output goes to the console.
		/// </summary>
		static void Call(string line) { Player.Run("call " + line, Console.Out); }

		[Fact]
		public void ServerSwitchRewritesTheSettingsFileAndANewRunBringsBackTheCheckedInFile()
		{
			// The file's bytes are kept for two reasons: the finally block restores them, and the
			// second run's output is compared with them byte for byte.
			var file = Path.Combine(Application.dataPath, "App/Define/AppDefine.cs");
			var checkedIn = File.ReadAllBytes(file);
			try
			{
				Player.Start("Untitled");
				// Choosing staging only sets the selection; UpdateAppDefine is the call that
				// writes it into the file, so the file is read after both calls.
				Call("App.Build.ServerSettings.AppDefineStaging");
				Call("App.Build.ServerSettings.UpdateAppDefine");
				var staging = File.ReadAllText(file);
				Assert.Contains("ApiUrlPrefix = \"https://staging.api.example\";", staging);
				Assert.Contains("serverCongif = SelectServer.ServerConfig.Staging;", staging);
				Assert.Contains("GooglePubKey = \"YOUR_GOOGLE_PLAY_PUBLIC_KEY_STAGING\";", staging);

				// A second run of the player: a new program, whose settings (static fields) hold no server yet.
				Engine.Reset();
				// Every private static field that is not readonly is set to its type's default
				// (zero, false or null), so the first run's selection does not carry over;
				// readonly fields are left as they are.
				foreach (var f in typeof(ServerSettings).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
				{
					if (!f.IsInitOnly) f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
				}
				Player.Start("Untitled");
				// Restore, then local host, then update must reproduce the checked-in bytes
				// exactly, as the assertion below requires.
				Call("App.Build.ServerSettings.RestoreDefaultAppDefine");
				Call("App.Build.ServerSettings.AppDefineLocalHost");
				Call("App.Build.ServerSettings.UpdateAppDefine");
				Assert.Equal(checkedIn, File.ReadAllBytes(file));
			}
			finally
			{
				// Runs even when an assertion fails, so the settings file is always left as
				// checked in.
				File.WriteAllBytes(file, checkedIn);
			}
		}

		// The errors and warnings that the CSV check logs over the CSVs under the current project's Assets/Resources/Csv.
		static List<string> CheckCsvs()
		{
			// Each call resets and restarts, so the check reads the files present at that moment
			// rather than state left by an earlier run.
			Engine.Reset();
			Player.Start("Untitled");
			var reported = new List<string>();
			// Only warnings, errors, assertions and exceptions are collected and plain Log
			// messages are dropped, so an empty list means the check reported nothing.
			Application.LogCallback log = (text, stack, type) => { if (type != LogType.Log) reported.Add(text); };
			Application.logMessageReceived += log;
			// The handler is removed in finally, so later runs do not keep adding to this list.
			try { Call("Tools.CsvEditor.CsvChecker.Check"); }
			finally { Application.logMessageReceived -= log; }
			return reported;
		}

		[Fact]
		public void CsvCheckerFindsNothingWrongInTheShippedCsvsAndReportsTheWrongRowsOfACopy()
		{
			// The shipped CSVs must report nothing before a copy is broken on purpose.
			Assert.Empty(CheckCsvs());

			var src = Environment.CurrentDirectory;
			// A new GUID in "N" form (32 hex digits) gives each run its own temp folder, so runs
			// cannot collide.
			var copy = Path.Combine(Path.GetTempPath(), "monsum-csv-" + Guid.NewGuid().ToString("N"));
			var csv = Path.Combine(copy, "Assets/Resources/Csv");
			try
			{
				foreach (var f in Directory.GetFiles(Path.Combine(src, "Assets/Resources/Csv"), "*.csv", SearchOption.AllDirectories))
				{
					// Keeps each file's path relative to the source Csv folder; the +1 skips the
					// separator, so src/Assets/Resources/Csv/Sub/a.csv is copied to
					// copy/Assets/Resources/Csv/Sub/a.csv.
					var to = Path.Combine(csv, f.Substring(Path.Combine(src, "Assets/Resources/Csv").Length + 1));
					Directory.CreateDirectory(Path.GetDirectoryName(to));
					File.Copy(f, to);
				}
				// Cinder's job is one JobInfo has not; the axe warrior's critical rate is not a number.
				File.WriteAllText(Path.Combine(csv, "CharacterInfo.csv"), File.ReadAllText(Path.Combine(csv, "CharacterInfo.csv")).Replace(",mage,", ",knight,"));
				File.WriteAllText(Path.Combine(csv, "JobInfo.csv"), File.ReadAllText(Path.Combine(csv, "JobInfo.csv")).Replace(",0.15", ",x"));
				// The working directory points at the copy for the next check and is set back in
				// finally.
				Environment.CurrentDirectory = copy;
				// The exact messages are expected in this order: the unknown job key against row 3
				// of CharacterInfo, and the rate in row 2 of JobInfo, which the message shows as
				// "0" although the file holds "x".
				Assert.Equal(new[]
				{
					"Csv/CharacterInfo 3行目 job_key: \"knight\" キーはファイルで入ってない (参照先: Csv/JobInfo)",
					"Csv/JobInfo 2行目 critical_rate: \"0\" ０の値ダメです",
				}, CheckCsvs());
			}
			finally
			{
				// The directory is restored before the copy is deleted, so the process is never
				// left inside a removed folder.
				Environment.CurrentDirectory = src;
				Directory.Delete(copy, true);
			}
		}

		// Each object of a stage file by its kind, name, prefab, place and settings.
		static string[] Objects(StageBattleInfo stage)
		{
			// Each list becomes one line per object with its kind first, and the background adds
			// one line. The lines are sorted ordinally, so two stages compare equal when they hold
			// the same objects in any list order.
			return stage.listMapObjects.Select(x => "map object " + x.name + " " + x.root + " " + x.transform.pos + " " + x.hasCollider)
				.Concat(stage.listPrefabs.Select(x => "prefab " + x.name + " " + x.path + " " + x.root + " " + x.transform.pos))
				.Concat(stage.listEnemies.Select(x => "enemy " + x.name + " " + x.path + " " + x.transform.pos + " " + JsonUtility.ToJson(x.enemyStageInfo)))
				.Concat(stage.listWalls.Select(x => "wall " + x.name + " " + x.transform.pos + " " + x.collider.size))
				.Concat(stage.listBarriers.Select(x => "barrier " + x.name))
				.Concat(new[] { "background " + JsonUtility.ToJson(stage.backgroundSetting) })
				.OrderBy(x => x, StringComparer.Ordinal).ToArray();
		}

		[Fact]
		public void StageResaveKeepsEachObjectsKindAndBuildsTheSameStage()
		{
			// SaveAllMaps rewrites this stage file, so its shipped text is kept for the comparison
			// and for the restore in finally.
			var file = Path.Combine(Application.dataPath, "Resources/Json/Stages/stage_1.txt");
			var shipped = File.ReadAllText(file);
			try
			{
				// Starts the SaveAllStages scene so that its SaveAllMaps can be called next.
				Player.Start("SaveAllStages");
				Call("SaveAllStages.SaveAllMaps");
				// The screen after the first save is kept to compare with the build from the
				// re-saved file.
				var built = Screen;
				var resaved = File.ReadAllText(file);
				// Compares the sorted object lines of the shipped and re-saved JSON: formatting
				// and list order may change, but no object's kind, name, path, place or settings
				// may.
				Assert.Equal(Objects(JsonUtility.FromJson<StageBattleInfo>(shipped)), Objects(JsonUtility.FromJson<StageBattleInfo>(resaved)));

				// The re-saved file builds the same stage and saves as itself.
				Call("SaveAllStages.SaveAllMaps");
				// Both the screen and the file text must match the first pass exactly, so a second
				// save changes nothing.
				Assert.Equal(built, Screen);
				Assert.Equal(resaved, File.ReadAllText(file));
			}
			finally
			{
				File.WriteAllText(file, shipped);
			}
		}

		[Fact]
		public void CharacterModelViewerShowsTheChosenCharacterAndPlaysItsMotion()
		{
			const string Viewer = "CharacterModelViewer/Viewer/";
			Register(); // the game's download step keeps the characters' bundles that the viewer loads
			// Waiting for the home's quest button ensures registration has finished before the
			// engine is reset.
			WaitFor("MainScene/UI Root/Container/HomeSceneView/Container/MyPage/Menu/BtnQuest [button]");
			Engine.Reset();
			Player.Start("CharacterModelViewer");
			Assert.Contains(Viewer + "Canvas/enemyPanel/enemyDropDown", Screen);
			// Option 0 is empty, so that index means no character; the other four are the
			// character keys in dropdown order.
			Assert.Equal(new[] { "", "z0004_01_v01", "z0004_02_v01", "c0135_02_v01", "m0001_01_v01" },
				GameObject.Find(Viewer + "Canvas/playerPanel/characterDropDown").GetComponent<Dropdown>().options.Select(x => x.text));

			// Entering with true hides the enemy panel, as the next assertion checks.
			Call("CharacterModelViewer.OnBtnEnterKeyClick true");
			Assert.DoesNotContain(Viewer + "Canvas/enemyPanel", Screen);
			// Returns the first screen line that starts with the prefix, or null if none does. The
			// constants below end in a space or a slash, so they match only that object (Chosen,
			// Camera) or its children (Model).
			Func<string, string> shown = prefix => Screen.Split('\n').FirstOrDefault(x => x.StartsWith(prefix));
			const string Chosen = Viewer + "Canvas/playerPanel/characterDropDown ", Model = Viewer + "Model/", Camera = "CharacterModelViewer/Main Camera ";
			// Two Next steps and one Previous leave z0004_01_v01 chosen, and no model is shown
			// until enter is pressed again.
			Call("CharacterModelViewer.OnBtnNextClick");
			Call("CharacterModelViewer.OnBtnNextClick");
			Assert.Equal(Chosen + "[dropdown \"z0004_02_v01\"]", shown(Chosen));
			Call("CharacterModelViewer.OnBtnPreviousClick");
			Assert.Equal(Chosen + "[dropdown \"z0004_01_v01\"]", shown(Chosen));
			Assert.Null(shown(Model));
			Call("CharacterModelViewer.OnBtnEnterKeyClick true");
			// Five frames let the chosen model appear under Model before it is looked up.
			Engine.RunFrames(5);
			Assert.Equal(Model + "z0004_01_v01", shown(Model));

			// Argument 1 should start the animator state the assertion names Move.
			Call("CharacterModelViewer.OnBtnRunAnimationClick 1");
			Assert.Equal(Model + "z0004_01_v01 [animator \"Move\"]", shown(Model));
			// The camera line is kept before the drag, so the reset is checked against the exact
			// starting pose.
			var pose = shown(Camera);
			// Drags from (100,100) to (200,150) to move the camera away from that pose.
			Player.Run("drag 100 100 200 150", Console.Out);
			Assert.NotEqual(pose, shown(Camera));
			Call("CharacterModelViewer.OnBtnResetCameraClick");
			Assert.Equal(pose, shown(Camera));
		}
	}
}
