/*
 * Describes pixel, degree, radian, cycle and percent as linear ranges, and converts or wraps
 * values by mapping them through the fraction of each unit's range. Each SlidingUnits instance
 * holds its own table, and SetPixelBounds resets the pixel entry to the current image width, so
 * any conversion involving pixels depends on the last such call. Entries are found by casting
 * SlidingUnitType to an index, so each entry must sit at its enum value's position.
 */
using System;
using System.Linq;

namespace LanreVik
{
    /// <summary>
    /// One unit as a linear range from Min to Max, with digit counts for display; the constructor
    /// rejects a near-zero range.
    /// </summary>
    public struct SlidingUnit
    {
        internal string Name;
        internal string ShortName;
        internal string Abbreviation;
        internal SlidingUnitType Type;
        internal double Min;
        internal double Max;
        internal double Range;
        internal int BDP; // number of before decimal points
        internal int ADP; // number of after decimal points

        public SlidingUnit(string name, string shortName, string abbreviation, double min, double max, int bdp, int adp, SlidingUnitType type)
        {
            Name = name;
            ShortName = shortName;
            Abbreviation = abbreviation;
            Min = min;
            Max = max;
            Range = max - min;
            if (Range.NearZero())
            {
                throw new ArgumentException("Range cannot be zero.");
            }

            BDP = bdp;
            ADP = adp;
            Type = type;
        }

        /// <summary>
        /// E.g. "Degree [°]".
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} [{1}]", Name, Abbreviation);
        }
    }

    public class SlidingUnits
    {
        // extensible array but at the first position a unit with index zero must have!
        private SlidingUnit[] _Units = new[]{
            new SlidingUnit("Pixel",   "pix", "p",   0, PixelMax,      0, 1, SlidingUnitType.Pixel),
            new SlidingUnit("Degree",  "deg", "°",   0, 360,           0, 1, SlidingUnitType.Degree),
            new SlidingUnit("Radian",  "rad", "r",   0, 2.0 * Math.PI, 0, 3, SlidingUnitType.Radian),
            new SlidingUnit("Cycle",   "cyc", "c",   0, 1,             0, 3, SlidingUnitType.Cycle),
            new SlidingUnit("Percent", "pct", "%",   0, 100,           0, 1, SlidingUnitType.Percent)
        };

        public const double PixelMax = 200.0;

        /// <summary>
        /// Changes the pixel entry in place in the array; unlike the constructor it does not reject
        /// an empty range, which conversion and normalization then pass through unchanged.
        /// </summary>
        public void SetPixelBounds(double min, double max)
        {
            _Units[(int)SlidingUnitType.Pixel].Min = min;
            _Units[(int)SlidingUnitType.Pixel].Max = max;
            _Units[(int)SlidingUnitType.Pixel].Range = max - min;
        }

        public int Length
        {
            get
            {
                return _Units.Length;
            }
        }

        /// <summary>
        /// Returns a copy of the struct, so callers cannot change the table through it.
        /// </summary>
        public SlidingUnit this[int index]
        {
            get { return _Units[index]; }
            private set { _Units[index] = value; }
        }

        public double Convert(double value, SlidingUnitType source, SlidingUnitType target)
        {
            return DoConvert(value, _Units[(int)source], _Units[(int)target]);
        }

        public double ConvertFromPixel(double value, SlidingUnitType unit)
        {
            return DoConvert(value, _Units[(int)SlidingUnitType.Pixel], _Units[(int)unit]);
        }

        public double ConvertToPixel(double value, SlidingUnitType unit)
        {
            return DoConvert(value, _Units[(int)unit], _Units[(int)SlidingUnitType.Pixel]);
        }

        /// <summary>
        /// Maps the value through the fraction of the source range, and values outside that range
        /// extrapolate. E.g. 90° to percent: (90−0)/360 = 0.25, times 100 = 25%; 450° gives 125%.
        /// Only the source range is guarded, so a zero target range returns target.Min.
        /// </summary>
        private double DoConvert(double value, SlidingUnit source, SlidingUnit target)
        {
            // imagine of following scenario
            // if the value is 15 [°] but has to be converted to percent
            // how many percent are in 15 [°]

            if (source.Type == target.Type)
            {
                return value;
            }

            // avoid division by zero
            if (source.Range.NearZero())
            {
                return value;
            }

            // step 1:
            // evaluate the value into source-% ex.: 15° -> 5.55%
            var Focus = (value - source.Min) / source.Range;

            // step 2:
            // evaluate the in step 1 passed value to target-unit-value
            return Focus * target.Range + target.Min;
        }

        public double Normalize(double value, SlidingUnitType unit)
        {
            return DoNormalize(value, _Units[(int)unit]);
        }

        /// <summary>
        /// Returns an offset from Min within [0, Range), not a value in Min..Max; the C# remainder
        /// keeps the sign, so negative results are shifted up by one range. E.g. −90° gives 270°,
        /// and 720° gives 0.
        /// </summary>
        private double DoNormalize(double value, SlidingUnit unit)
        {
            // avoid division by zero
            if (unit.Range.NearZero())
            {
                return value;
            }

            var NewValue = (value - unit.Min) % unit.Range;
            if (NewValue < 0)
            {
                NewValue += unit.Range;
            }

            // A tiny negative remainder plus the range can round to the range itself, e.g. −1e−20
            // + 360 gives 360; that is snapped to 0 to stay below the range.
            if (NewValue.NearValue(unit.Range))
            {
                NewValue = 0;
            }

            return NewValue;
        }
    }
}
