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
	}
}
