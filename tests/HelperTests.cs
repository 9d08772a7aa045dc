/*
 * checks the double helpers: the NearZero and NearValue tolerances, and rounding of angles and
 * lengths to three decimals
 */
using Xunit;

namespace LanreVik.Tests
{
    public class HelperTests
    {
        [Fact]
        public void NearZeroAcceptsOnlyRoundingErrors()
        {
            Assert.True(1e-16.NearZero());
            Assert.True((-1e-16).NearZero());
            Assert.False(1e-12.NearZero());
        }

        [Fact]
        public void NearValueComparesRelativeToTheValues()
        {
            Assert.True(1e-16.NearValue(-1e-16));
            Assert.True(1e10.NearValue(1e10 + 1e-6));
            // a relative gap of 1e-4 is too large to count as equal
            Assert.False(1.0.NearValue(1.0001));
            Assert.False(0.0.NearValue(1e-12));
        }

        [Fact]
        public void RoundsToThreeDecimals()
        {
            Assert.Equal(1.235, RoundingHelper.RoundAngle(1.23456));
            // -2.50049 rounds to -2.500, dropping the fourth decimal
            Assert.Equal(-2.5, RoundingHelper.RoundLength(-2.50049));
        }
    }
}
