/// <summary>
/// Region of the console, sent as one byte.
/// </summary>
public enum ERegion
{
    Default = 0,
    UnitedStates,
    UnitedKingdom,
    France,
    Germany,
    Italy,
    Netherlands,
    Russia,
    Spain,
    Brazil
}
