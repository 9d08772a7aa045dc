/*
 * Tolerant floating-point comparisons on doubles, points and vectors against one fixed threshold.
 */
using System;
using System.Windows;

namespace LanreVik
{
    public static class Tolerances
    {
        private static readonly double ZeroThreshold = 2.22044604925031e-15;
        #region extension for the primitive type double

        public static bool NearZero(this double value)
        {
            return Math.Abs(value) < ZeroThreshold;
        }

        /// <summary>
        /// Relative test: the difference must be below the smaller magnitude times the threshold,
        /// so two near-zero values match, but zero never matches a value that is not near zero.
        /// </summary>
        public static bool NearValue(this double value, double compareValue)
        {
            if (value.NearZero() && compareValue.NearZero())
            {
                return true;
            }

            return Math.Abs(value - compareValue) < Math.Min(Math.Abs(value), Math.Abs(compareValue)) * ZeroThreshold;
        }

        #endregion
        #region extension for struct point

        /// <summary>
        /// A point, like a vector below, counts as zero only if both of its components do.
        /// </summary>
        public static bool NearZero(this Point point)
        {
            return point.X.NearZero() && point.Y.NearZero();
        }

        #endregion
        #region extension for struct vector

        public static bool NearZero(this Vector vector)
        {
            return vector.X.NearZero() && vector.Y.NearZero();
        }

        #endregion
    }
}
