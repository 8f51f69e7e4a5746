/// <summary>
/// What unlocks a fleet or a skin, sent as one byte. Freebies is 0: free from the start.
/// </summary>
public enum RewardCategory
{
    Freebies = 0,
    Ralrelia,
    Uplay
}
