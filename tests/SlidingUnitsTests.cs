/*
 * tests SlidingUnits: converting between units, converting to and from pixels within set bounds,
 * wrapping into one range, and empty pixel bounds; xUnit builds a new instance for each test, so
 * bounds set in one test don't reach another
 */
using System;
using Xunit;

namespace LanreVik.Tests
{
    public class SlidingUnitsTests
    {
        private readonly SlidingUnits _Units = new SlidingUnits();

        [Fact]
        public void ConvertsBetweenTwoUnits()
        {
            Assert.Equal(Math.PI / 2.0, _Units.Convert(90, SlidingUnitType.Degree, SlidingUnitType.Radian), 10);
            Assert.Equal(25.0, _Units.Convert(0.25, SlidingUnitType.Cycle, SlidingUnitType.Percent), 10);
        }

        [Fact]
        public void ConvertsToAndFromPixelWithinThePixelBounds()
        {
            _Units.SetPixelBounds(100, 500);

            // the expected 200 is the lower bound 100 plus a quarter of the 400-pixel span, as 90
            // is a quarter of 360 degrees
            Assert.Equal(200.0, _Units.ConvertToPixel(90, SlidingUnitType.Degree), 10);
            Assert.Equal(90.0, _Units.ConvertFromPixel(200, SlidingUnitType.Degree), 10);
        }

        [Fact]
        public void TheSameUnitGivesTheValueBack()
        {
            // 725.5 lies beyond one turn, yet converting to the same unit returns it exactly and
            // unwrapped
            Assert.Equal(725.5, _Units.Convert(725.5, SlidingUnitType.Degree, SlidingUnitType.Degree));
        }

        [Fact]
        public void NormalizesIntoOneRange()
        {
            Assert.Equal(270.0, _Units.Normalize(-90, SlidingUnitType.Degree), 10);
            Assert.Equal(0.0, _Units.Normalize(360, SlidingUnitType.Degree));
            // a tiny negative value wraps to the full range, which counts as zero
            Assert.Equal(0.0, _Units.Normalize(-1e-14, SlidingUnitType.Degree));
        }

        [Fact]
        public void EmptyPixelBoundsLeaveThePixelValue()
        {
            _Units.SetPixelBounds(0, 0);

            Assert.Equal(42.0, _Units.ConvertFromPixel(42, SlidingUnitType.Degree));
            Assert.Equal(42.0, _Units.Normalize(42, SlidingUnitType.Pixel));
        }
    }
}
