/// <summary>
/// Panel shown at the end of the campaign, sent as one byte.
/// </summary>
public enum ECampaignPanel
{
    Victory = 0,
    Credits = 1
}
