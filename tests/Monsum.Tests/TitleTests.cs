/*
 * Checks a first launch with no server: the purchase notice is tapped away, the terms of use are
 * accepted, and the title screen shows its version and tap-to-start prompt.
 */
using Xunit;

namespace Monsum.Tests
{
	public class TitleTests : GameTest
	{
		public TitleTests() : base(withServer: false) { }

		[Fact]
		public void PurchaseNoticeThenTermsThenTitleScreen()
		{
			Player.Start("TitleScene");
			WaitFor("PurcharseNoticeSceneView/TouchScreen [button]");
			Tap("TitleScene/UI Root/Container/PurcharseNoticeSceneView/TouchScreen");
			WaitFor("TermsOfUseSceneView/Container/Window/BtnPositive [button]");
			Assert.DoesNotContain("PurcharseNoticeSceneView", Screen);
			Tap("TitleScene/UI Root/Container/TermsOfUseSceneView/Container/Window/BtnPositive");
			WaitFor("TitleSceneView/Container/AppVersion [label \"Ver:1.0.0\"]");
			WaitFor("TitleSceneView/Container/TapToStart");
		}
	}
}
