/*
 * Play-mode choice screen. On Start it disables the online button while GameManager reports the
 * hotspot as active, then dispatches OnOnlineMenu with false. OnInit adds nothing to the base.
 */
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

public class LocalOnlineScreen : MenuScreen
{
    public override GameScreen ScreenType { get; } = GameScreen.Generic;
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.PlaySelectMode;

    public Button OnlineBtn;

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
    }

    void Start()
    {
        if(GameManager.Instance.IsHotSpotActivated)
        {
            OnlineBtn.interactable = false;
        }

        EventManager.Instance.Dispatch(EGlobalEvent.OnOnlineMenu, false);
    }
}
