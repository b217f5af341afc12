using GARLETOR;
using Xunit;

namespace Program.Tests
{
	public class FixedPointTests
	{
		[Fact]
		public void BattleMathKeepsFractionsExact()
		{
			fpInt32 half = fpInt32.kHalf;
			fpInt32 three = 3;
			// 0.5 * 3 = 1.5 rounds to 2; 3 / 0.5 = 6; 3 * 4 = 12 clamps to 10.
			Assert.Equal(2, fpInt32.Round(half * three));
			Assert.Equal(6, (int)(three / half));
			Assert.True(fpInt32.Clamp(three * 4, fpInt32.kZero, 10) == 10);
		}
	}
}
