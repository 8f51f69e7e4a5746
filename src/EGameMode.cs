/// <summary>
/// Game rules of the battle, sent as one byte. Classic fires one shot a turn; Clash at Sea uses
/// resources and ship abilities.
/// </summary>
public enum EGameMode
{
    Classic = 0,
    ClashAtSea = 1
}
