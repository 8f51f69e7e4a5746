/// <summary>
/// Whose scores a leaderboard lists, sent as one byte.
/// </summary>
public enum LeaderboardFilter
{
    Overall = 0,
    Friend = 1
}
