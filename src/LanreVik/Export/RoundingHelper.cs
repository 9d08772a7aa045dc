/*
 * Rounds angle and length values to three decimal places with Math.Round's default
 * round-half-to-even rule.
 */
using System;

namespace LanreVik
{
    public static class RoundingHelper
    {
        public static double RoundAngle(double value)
        {
            return Math.Round(value, 3);
        }

        public static double RoundLength(double value)
        {
            return Math.Round(value, 3);
        }
    }
}
