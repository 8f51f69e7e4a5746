/*
 * A credits menu screen, typed as the generic Credits screen, that dispatches the credits-open
 * event on Start.
 */
using ToolkitEvent;

public class CreditScreen : MenuScreen
{
    public override GameScreen ScreenType { get; } = GameScreen.Generic;
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.Credits;

    private void Start()
    {
        MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnCredits, true);
    }
}
