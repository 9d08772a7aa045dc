/*
 * names the two sliding axes, horizontal and vertical
 */
namespace LanreVik
{
    public enum SlidingDirection
    {
        Horizontal,
        Vertical
    }
}
