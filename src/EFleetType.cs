/// <summary>
/// Fleets, numbered as the fleet indices 0 to 3.
/// </summary>
public enum EFleetType
{
    Classic = 0,
    Orc = 1,
    Tech = 2,
    Pirate = 3
}
