/*
 * A two-member enum that tells a left boundary from a right one.
 */
namespace lt.tennis.unity.util
{
    public enum RoadBoundaryPosition
    {
        eLeft,
        eRight,
    }
}
