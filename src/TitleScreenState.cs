/// <summary>
/// States of the title screen, each with its own panel.
/// </summary>
public enum TitleScreenState
{
    PressStart,
    Searching,
    ConnectionList,
    ConnectionNoResult,
    ModeInfo,
    Disconnected
}
