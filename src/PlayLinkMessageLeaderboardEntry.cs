/// <summary>
/// One row of a leaderboard, an element of PlayLinkMessageLeaderboardEntries.
/// </summary>
public class PlayLinkMessageLeaderboardEntry
{
    public int Rank { get; set; }
    public string PlayerName { get; set; }
    /// <summary>
    /// The ranked value, already formatted for display.
    /// </summary>
    public string Value { get; set; }
}
