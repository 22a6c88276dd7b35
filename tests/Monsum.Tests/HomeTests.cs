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
			Assert.Equal(new[] { "c0135", "e0001", "m0001", "z0004" }, Directory.GetFiles(Path.Combine(kept, "character")).Select(Path.GetFileName).OrderBy(x => x));
			Assert.Equal(6, Directory.GetFiles(Path.Combine(kept, "item")).Length);
			Assert.True(File.Exists(Path.Combine(kept, "other/home")));
			Assert.Contains("GET /Android/character/z0004 200", Server.Requests);

			// A second start finds them kept and downloads none again.
			TutorialTests.Restart();
			Assert.Single(Server.Requests, x => x.StartsWith("GET /Android/character/z0004 "));
			Assert.Equal(2, Server.Requests.Count(x => x.StartsWith("GET /AssetBundleData.json")));
		}
	}
}
