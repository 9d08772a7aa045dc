namespace LanreVik
{
    // the values index the units of SlidingUnits, in the same order
    public enum SlidingUnitType
    {
        /// <summary>
        /// Pixel must stay at zero: its bounds follow the image width.
        /// </summary>
        Pixel = 0,
        Degree,
        Radian,
        Cycle,
        Percent
    }
}
