/// <summary>
/// Side of the result screen a player's stats belong to, sent as one byte.
/// </summary>
public enum EVersusSide
{
    k_Player1 = 0,
    k_Player2 = 1
}
