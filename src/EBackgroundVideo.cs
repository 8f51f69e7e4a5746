/// <summary>
/// Background videos. None stands for no clip.
/// </summary>
public enum EBackgroundVideo
{
    None = 0,
    MainMenu,
    EmptyWaterBackground
}
