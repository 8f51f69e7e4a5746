/// <summary>
/// Game rules of the battle, sent as one byte. Classic fires one shot a turn; Clash at Sea uses
/// resources and ship abilities. Normal, VS, Online and SinglePlayerClash are other names for
/// ClashAtSea.
/// </summary>
public enum EGameMode
{
    Classic = 0,
    ClashAtSea = 1,

    Normal = ClashAtSea,
    VS = ClashAtSea,
    Online = ClashAtSea,
    SinglePlayerClash = ClashAtSea
}
