/// <summary>
/// Resources of a player, used as the index into its resource counts.
/// </summary>
public enum EResourceTypes
{
    White = 0,
    Red = 1
}
