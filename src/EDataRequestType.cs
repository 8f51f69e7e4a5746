/// <summary>
/// Data the app asks the console for, sent as one byte.
/// </summary>
public enum EDataRequestType
{
    Statistics = 0,
    Leaderboards = 1
}
