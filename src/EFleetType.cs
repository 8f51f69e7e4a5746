/// <summary>
/// Fleets, numbered as the fleet indices 0 to 3. The upper-case names are the same values.
/// </summary>
public enum EFleetType
{
    Classic = 0,
    Orc = 1,
    Tech = 2,
    Pirate = 3,

    CLASSIC = Classic,
    ORC = Orc,
    TECH = Tech,
    PIRATE = Pirate
}
