/*
 * Options menu screen that, on start, dispatches OnCredits with false and shows either the hot
 * spot button or an empty button depending on whether hot spot is activated.
 */
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

public class OptionScreen : MenuScreen
{
    public override GameScreen ScreenType { get; } = GameScreen.Generic;
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.Options;

    public GameObject HotSpotButton;
    public GameObject EmptyButton;

    void Start()
    {
        // End credits
        MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnCredits,false);

        // The two buttons are toggled oppositely, so exactly one of them is active.
        HotSpotButton.SetActive(GameManager.Instance.IsHotSpotActivated);
        EmptyButton.SetActive(!GameManager.Instance.IsHotSpotActivated);
    }
}
