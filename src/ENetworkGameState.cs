/// <summary>
/// Network side of the current game, sent as one byte. None is 0, the state of a fresh battle;
/// OfflineSinglePlayer is the game played on the console alone.
/// </summary>
public enum ENetworkGameState
{
    None = 0,
    Host = 1,
    Remote = 2,
    OfflineSinglePlayer = 3,
    Done = 4
}
