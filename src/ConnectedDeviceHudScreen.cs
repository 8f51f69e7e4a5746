/*
 * Shows the local player's avatar and name with a profile-edit button, and hides itself by
 * lowering its canvas sorting order and disabling that button. Awake sets the starting state from
 * screens that already exist. Start subscribes to three global bool events, OnInit subscribes to
 * disconnect and player-info events and fills the display at once, and OnDestroy removes all five
 * subscriptions. Pressing edit shows the edit-profile screen, then waits two frame ends before
 * starting its update flow and hiding the Hud layer.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ToolkitUI.ScreenManagement;
using ToolkitEvent;
using ToolkitAudio;
using System.Collections;

public class ConnectedDeviceHudScreen : BaseScreen
{
    public PlayerHudData PlayersData;
    public Button InfoEditButton;

    /// <summary>
    /// Set in Awake; HideHUD and DisplayHUD write to it, so they need Awake to have run first.
    /// </summary>
    Canvas canvas;
    void Awake()
    {
        canvas = GetComponentInChildren<Canvas>();

        // These lookups set the starting state from the screens that are present, not from events.
        var gameModeScreen = MonoSingleton<ScreenManager>.Instance.GetScreen<GameModeScreen>(EScreen.GameModeMenu);
        var creditScreen = MonoSingleton<ScreenManager>.Instance.GetScreen<CreditScreen>(EScreen.Credit);
        if (gameModeScreen)
        {
            if (gameModeScreen.PanelOpen)
                HideHUD();
        }
        else
        {
            // With no game mode screen, any existing credit screen hides the HUD.
            if(creditScreen)
            {
                HideHUD();
            }
        }
    }



    void Start()
    {
        MonoSingleton<EventManager>.Instance.AddListener<bool>(EGlobalEvent.OnMissionPanel, OnMissionPanel);
        MonoSingleton<EventManager>.Instance.AddListener<bool>(EGlobalEvent.OnOnlineMenu, OnOnlineMenu);
        MonoSingleton<EventManager>.Instance.AddListener<bool>(EGlobalEvent.OnCredits, OnCredits);
    }

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        // Both are subscribed through the type name and removed again in OnDestroy.
        PlayLinkManager.OnDisconnected += PlayLinkManager_OnDisconnected;
        GameManager.OnPlayerInfoReceived += GameManager_OnPlayerInfoReceived;
        // Fills the avatar and name now instead of waiting for the next info event.
        OnPlayerInfoReceived();
    }

    private void PlayLinkManager_OnDisconnected()
    {
        MonoSingleton<ScreenManager>.Instance.Hide(EScreen.ConnectedDevicesHud);
    }

    void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.RemoveListener<bool>(EGlobalEvent.OnMissionPanel, OnMissionPanel);
        MonoSingleton<EventManager>.Instance.RemoveListener<bool>(EGlobalEvent.OnOnlineMenu, OnOnlineMenu);
        MonoSingleton<EventManager>.Instance.RemoveListener<bool>(EGlobalEvent.OnCredits, OnCredits);
        PlayLinkManager.OnDisconnected -= PlayLinkManager_OnDisconnected;
        GameManager.OnPlayerInfoReceived -= GameManager_OnPlayerInfoReceived;
    }

    #region Button Callbacks
    public void OnUpdateInfo()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
        MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnEditProfile, true);
        // The coroutine starts only when ShowInstant reports success.
        if (MonoSingleton<ScreenManager>.Instance.ShowInstant(EScreen.EditProfile))
        {
            StartCoroutine(Delayer());
        }
    }
    IEnumerator Delayer()
    {
        // The screen lookup and the flow start happen only after two frame ends have passed since
        // the screen was shown.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        var screen = MonoSingleton<ScreenManager>.Instance.GetScreen<EditProfileScreen>(EScreen.EditProfile);
        // The flow is reset before the new one starts, and the callback forwards all three results
        // to OnProfileSettingEnd.
        MonoSingleton<GameManager>.Instance.ResetProfileSettingFlow();
        screen.StartEditProfileUpdateFlow(delegate (int i, string s, bool b)
        {
            MonoSingleton<GameManager>.Instance.OnProfileSettingEnd(i, s, b);
            return;
        });

        // This also hides this HUD, and it runs after the edit flow has started.
        MonoSingleton<ScreenManager>.Instance.HideInstantAllScreenFromLayer(EScreenLayers.Hud);
    }

    #endregion

    #region PlayerData
    /// <summary>
    /// A player's info changed: the shown avatar and name are read again.
    /// </summary>
    void GameManager_OnPlayerInfoReceived(int playerId)
    {
        OnPlayerInfoReceived();
    }

    void OnPlayerInfoReceived()
    {
        Player player = MonoSingleton<GameManager>.Instance.LocalPlayer;
        // With no local player yet, the display stays as it is until a later info event.
        if (player == null)
            return;

        OnPlayerInfoReceive(player.Avatar.Value, player.Name);
    }

    void OnPlayerInfoReceive(Texture2D avatar, string playerName)
    {
        PlayersData.Avatar.texture = avatar;
        // Only alpha is forced to 1 so the avatar is fully opaque; for example, RGBA (1,1,1,0)
        // becomes (1,1,1,1).
        Color c = PlayersData.Avatar.color;
        c.a = 1f;
        PlayersData.Avatar.color = c;
        PlayersData.NameText.text = playerName;
    }

    void HideHUD()
    {
        // A sorting order of -1 draws this canvas beneath canvases with a higher order.
        canvas.sortingOrder = -1;
        InfoEditButton.interactable = false;
    }

    void DisplayHUD()
    {
        // An order of 200 draws it above canvases with a lower order.
        canvas.sortingOrder = 200;
        InfoEditButton.interactable = true;
    }
    /// <summary>
    /// All three handlers share one rule: true hides and false shows, so the HUD follows the most
    /// recent of these events.
    /// </summary>
    void OnMissionPanel(bool open)
    {
        if (open)
        {
            HideHUD();
        }
        else
        {
            DisplayHUD();
        }
    }
    void OnOnlineMenu(bool open)
    {
        if (open)
        {
            HideHUD();
        }
        else
        {
            DisplayHUD();
        }
    }
    void OnCredits(bool open)
    {
        if (open)
        {
            HideHUD();
        }
        else
        {
            DisplayHUD();
        }
    }
    #endregion
}
