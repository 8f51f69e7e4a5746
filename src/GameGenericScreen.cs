/// <summary>
/// Menu shown on the console when the screen is GameScreen.Generic, sent as two bytes. 0 means
/// none.
/// </summary>
public enum GameGenericScreen
{
    None = 0,
    Play = 1,
    PlaySelectMode = 2,
    Campaign = 3,
    MultiplayerSelectPublicPrivate = 4,
    MultiplayerSearchPlayer = 5,
    Profile = 6,
    Statistics = 7,
    Leaderboards = 8,
    Rewards = 9,
    Options = 10,
    Settings = 11,
    Credits = 12
}
