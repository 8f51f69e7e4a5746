/*
 * Stops the background video as soon as the loading screen wakes, and treats back as handled
 * without acting on it.
 */
using ToolkitUI.ScreenManagement;

public class LoadingScreen : MenuScreen
{
    public override GameScreen ScreenType { get; } = GameScreen.Loading;

    void Awake()
    {
        ScreenManager.Instance.StopBackgroundVideo();
    }

    protected override bool OnApplicationBack()
    {
        return true;
    }
}
