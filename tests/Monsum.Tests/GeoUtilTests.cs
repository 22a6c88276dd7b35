using App.Util;
using Xunit;

namespace Monsum.Tests
{
	public class GeoUtilTests
	{
		[Fact]
		public void DegreesAndDmsConvertBothWays()
		{
			Assert.Equal("35.30.0.", GeoUtil.ParseDegreeToDms(35.5));
			Assert.Equal(35.5125, GeoUtil.ParseDmsToDegree("35.30.45.0"), 6);
		}
	}
}
