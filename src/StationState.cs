/*
 * The four states of a charging station.
 */
public enum StationState
{
    Idle,
    InRange,
    Charging,
    Cooldown
}
