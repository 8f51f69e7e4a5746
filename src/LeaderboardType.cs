/// <summary>
/// What a leaderboard ranks, sent as one byte.
/// </summary>
public enum LeaderboardType
{
    EloScore = 0,
    NumberOfGamesPlayed = 1,
    NumberOfShipsDestroyed = 2,
    NumberOfWins = 3
}
