/*
 * Three speed states, valued 0 to 2 from stop through low to high.
 */
namespace lt.tennis.unity.util
{
    public enum TruckSpeedState
    {
        eStop,
        eLowSpeed,
        eHighSpeed,
    }
}
