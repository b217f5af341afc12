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
			Assert.Equal(2, fpInt32.Round(half * three));
			Assert.Equal(6, (int)(three / half));
			Assert.True(fpInt32.Clamp(three * 4, fpInt32.kZero, 10) == 10);

			// Negative values round to the nearest whole number and up to the next one, as positive ones do.
			fpInt32 minusOnePointSeven = new fpInt32(-1, 700);
			Assert.Equal(-2, fpInt32.Round(minusOnePointSeven));
			Assert.Equal(-1, fpInt32.Ceiling(minusOnePointSeven));
		}

		// A value written in data, as a setting of a serialized vector reads it: a fraction needs no leading zero.
		[Fact]
		public void WrittenValuesReadWithOrWithoutALeadingZero()
		{
			Assert.True(new fpInt32Serialized { value = "-0.5" }.GetFP() == -fpInt32.kHalf);
			Assert.True(new fpInt32Serialized { value = "-.5" }.GetFP() == -fpInt32.kHalf);
			Assert.True(fpInt32.Parse("-.5") == -fpInt32.kHalf);
		}
	}
}
