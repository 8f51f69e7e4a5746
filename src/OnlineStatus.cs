/// <summary>
/// Progress of the search for an online opponent, sent as one byte.
/// </summary>
public enum OnlineStatus
{
    CreatingOnlineSession = 0,
    Searching = 1,
    WaitingForFriends = 2,
    OpponentFound = 3,
    GameStarting = 4,
    Failed = 5
}
