/// <summary>
/// Screen shown on the console, sent as two bytes. 0 means no state has been received yet.
/// </summary>
public enum GameScreen
{
    None = 0,
    SplashImageScreen = 1,
    Splash = 2,
    EpilepsyWarningScreen = 3,
    SaveWarning = 4,
    PlayLink = 5,
    Loading = 6,
    MainMenu = 7,
    EditProfile = 8,
    Generic = 9,
    SelectFleet = 10,
    MultiplayerSelectFleet = 11,
    CouchPlacement = 12,
    CouchBattle = 13,
    ClassicBattle = 14,
    CouchResult = 15
}
