/// <summary>
/// Popup shown on the console, sent as one byte. 0 means no popup.
/// </summary>
public enum GamePopup
{
    None = 0,
    Generic = 1,
    Info = 2,
    Confirm = 3,
    InGameConfirm = 4,
    Pause = 5,
    PauseSettings = 6,
    Help = 7,
    TurnBegin = 8,
    Difficulty = 9,
    HotSpotInfo = 10,
    UseYourController = 11,
    UplayRegister = 12,
    UplayWelcomeBack = 13,
    DoNotDisplayOnPlayLink = 14
}
