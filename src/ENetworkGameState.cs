/// <summary>
/// Network side of the current game, sent as one byte. None is 0, the state of a fresh battle.
/// OFFLINE and Idle are other names for OfflineSinglePlayer, the game played on the console alone.
/// </summary>
public enum ENetworkGameState
{
    None = 0,
    Host = 1,
    Remote = 2,
    OfflineSinglePlayer = 3,
    Done = 4,

    OFFLINE = OfflineSinglePlayer,
    Idle = OfflineSinglePlayer
}
