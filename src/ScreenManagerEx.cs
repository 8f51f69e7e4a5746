/*
 * Turns each game-state message from the remote game into screen and popup changes on the local
 * ScreenManager. OnGameStateMessage first maps the message's screen to an EScreen and navigates to
 * it. It then shows or hides the controller popup and finally maps the message's popup and shows,
 * builds or clears popups. The two private mapping methods return null for values they don't
 * handle: an unmapped screen skips navigation, while an unmapped popup hides the open popups.
 * Panel selection is deferred to a coroutine that waits for the target menu screen to exist.
 * Several branches return early, which also skips every later step for that message.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

using ToolkitUI.ScreenManagement;

/// <summary>
/// Helper tool related to the <code>ScreenManager</code>.
/// </summary>
public static class ScreenManagerEx
{
    #region Custom methods

    /// <summary>
    /// Handle a <code>PlayLinkMessageGameState</code> message received from the <code>PlayLinkBehaviour</code>
    /// on the original project running somewhere else.
    /// </summary>
    /// <param name="screenManager"><code>ScreenManager</code> instance calling this method.</param>
    /// <param name="message"><code>PlayLinkMessageGameState</code> message received from the <code>PlayLinkBehaviour</code>.</param>
    public static void OnGameStateMessage(this ScreenManager screenManager, PlayLinkMessageGameState message)
    {
        // While the profile is being edited, the whole message is ignored, including the
        // controller popup and popup handling below.
        if (GameManager.Instance.EditingProfile)
            return;

        // Handle received screen.
        EScreen? screenType = ScreenManagerEx.GameScreenToAppScreen(message.Screen, message.GenericScreen);

        // A null screen type means the mapping failed and logged an error; navigation and panel
        // handling are skipped, but the popup part below still runs.
        if (screenType != null)
        {
            // A screen that is still being created is not shown again, but its panel selection
            // below is still handled.
            if (!screenManager.IsScreenBeingCreated((EScreen)screenType))
            {
                // These menu screens keep the HUD layer; any other screen hides every HUD-layer
                // screen instantly before navigating.
                if ((EScreen)screenType == EScreen.MainMenu ||
                    (EScreen)screenType == EScreen.LocalOnlineMenu ||
                    (EScreen)screenType == EScreen.GameModeMenu ||
                    (EScreen)screenType == EScreen.MultiplayerSelectPublicPrivate ||
                    (EScreen)screenType == EScreen.Options ||
                    (EScreen)screenType == EScreen.Profile ||
                    (EScreen)screenType == EScreen.Settings ||
                    (EScreen)screenType == EScreen.Credit ||
                    (EScreen)screenType == EScreen.Statistics ||
                    (EScreen)screenType == EScreen.Leaderboards ||
                    (EScreen)screenType == EScreen.Rewards)
                {
                    // Is local game?
                    if (GameManager.Instance.PlayerId == 0 || GameManager.Instance.PlayerCount == 1)
                    {
                        // Not local game: Popup to show game info.
                        if (!screenManager.HaveScreen(EScreen.ConnectedDevicesHud))
                            screenManager.Show(EScreen.ConnectedDevicesHud);
                    }
                    else
                    {
                        // The waiting screen is only added once, and only when the battle's
                        // network state is Done.
                        if (!screenManager.HaveScreen(EScreen.WaitingScreen) && GameManager.Instance.Battle.NetworkState.Value == ENetworkGameState.Done)
                            screenManager.Show(EScreen.WaitingScreen);
                        // With the network state Done, the method returns here, so neither
                        // navigation, panel selection, the controller popup nor popup handling
                        // happens for this message.
                        if (GameManager.Instance.Battle.NetworkState.Value == ENetworkGameState.Done)
                            return;
                    }
                }
                else
                    screenManager.HideInstantAllScreenFromLayer(EScreenLayers.Hud);

                // A screen already present is reached by popping history back to it rather than
                // showing a second copy.
                if (screenManager.HaveScreen((EScreen)screenType))
                    screenManager.PopHistoryUntil((EScreen)screenType);
                else
                    screenManager.Show((EScreen)screenType);
            }

            // The panel is selected through a coroutine on the screen manager because the screen
            // may have just been shown or still be under creation and not exist yet.
            if (!string.IsNullOrEmpty(message.PanelTypeName))
                screenManager.StartCoroutine(ScreenManagerEx.SelectedPanelWhenScreenIsInstantiated((EScreen)screenType, message.PanelTypeName));
            else
            {
                MenuScreen menuScreen = null;

                // With no panel name, any panel on the screen is deselected when a MenuScreen is
                // found for it; otherwise nothing happens.
                if ((menuScreen = screenManager.GetScreen<MenuScreen>((EScreen)screenType)) != null)
                    menuScreen.OnPanelDeselected();
            }
        }

        // Check if "Use your controller" popup needs to be done.
        if (message.NeedUseControllerPopup)
        {
            // The controller popup is shown only if it doesn't already exist, and it is hidden on
            // every message that doesn't request it.
            if (screenManager.GetScreen<UseYourControllerPopup>(EScreen.UseControllerPopup) == null)
                screenManager.Show(EScreen.UseControllerPopup);
        }
        else
            screenManager.Hide(EScreen.UseControllerPopup);

        // Handle received popup.
        EScreen? popupType = ScreenManagerEx.GamePopupToAppScreen(message.Popup);

        if (popupType != null)
        {
            // A campaign confirm popup counts as present only if one exists with the same
            // translated text, so a new text shows a new popup; other popups are matched by type
            // alone. A popup still being created also counts as present.
            bool haveScreen = (((EScreen)popupType) == EScreen.CampaignConfirm)
                ? screenManager.HaveScreen((EScreen)popupType, LocalizationManager.GetTermTranslation(message.InfoPopupLocKey)) || screenManager.IsScreenBeingCreated((EScreen)popupType)
                : screenManager.HaveScreen((EScreen)popupType) || screenManager.IsScreenBeingCreated((EScreen)popupType);

            // Popup exists?
            if (!haveScreen)
            {
                // The DoNotDisplayOnPlayLink mapping shows nothing at all.
                if (((EScreen)popupType) != EScreen.DoNotDisplayOnPlayLink)
                {
                    // These three rewrites change the key on the message itself, before any branch
                    // below reads it, including the key stored for campaign confirms.
                    if (message.InfoPopupLocKey == "ErrorOnline_NoConnection")
                        message.InfoPopupLocKey = "ErrorOnline_NoConnection_PS4";

                    if (message.InfoPopupLocKey == "ErrorOnline_NoConnection_Generic")
                        message.InfoPopupLocKey = "ErrorOnline_NoConnection_Generic_PS4";

                    if (message.InfoPopupLocKey == "ErrorOnline_AppUpdate")
                        message.InfoPopupLocKey = "ErrorOnline_AppUpdate_PS4";

                    // The difficulty popup is skipped, and the method ends, when the local player
                    // id is above zero.
                    if (((EScreen)popupType) == EScreen.DifficultyPopup && GameManager.Instance.PlayerId > 0)
                        return;

                    // The callback reports the choice back as a MenuSelection message: MenuIndex 0
                    // when the popup returns true and 1 otherwise.
                    if (((EScreen)popupType) == EScreen.InGameConfirm)
                        screenManager.ShowGenericPopup(LocalizationManager.GetTermTranslation("NavigationHUD_Btn_Confirm"), LocalizationManager.GetTermTranslation(message.InfoPopupLocKey),
                            (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.InGameConfirm, MenuIndex = b ? 0 : 1 }); },
                            true, true, LocalizationManager.GetTermTranslation("NavigationHUD_Btn_Confirm"), LocalizationManager.GetTermTranslation("NavigationHUD_Btn_Cancel"), false, true, .5f, false, false, false);
                    else if (((EScreen)popupType) == EScreen.UplayRegister)
                        screenManager.ShowGenericPopup(LocalizationManager.GetTermTranslation("ValdemexClub_Online_Register_Title"), LocalizationManager.GetTermTranslation("ValdemexClub_Online_Register_Description"),
                            (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.UplayRegister, MenuIndex = b ? 0 : 1 }); },
                            true, true, LocalizationManager.GetTermTranslation("ErrorOnline_RegisterNow"), LocalizationManager.GetTermTranslation("ValdemexClub_Online_SkipRegistration"), false, true, .5f, false, false, false);
                    else if (((EScreen)popupType) == EScreen.UplayWelcomeBack)
                        screenManager.ShowGenericPopup(LocalizationManager.GetTermTranslation("ValdemexClub_WelcomeBack_Title"),
                            string.Format(LocalizationManager.GetTermTranslation("ValdemexClub_WelcomeBack_Description"), GameManager.Instance.Players[0].Name.Value),
                            (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.UplayWelcomeBack, MenuIndex = b ? 0 : 1 }); },
                            true, true, LocalizationManager.GetTermTranslation("Menu_Main_Uplay_Title"), LocalizationManager.GetTermTranslation("NavigationHUD_Btn_Back"), false, true, .5f, false, false, false);
                    else if (((EScreen)popupType) == EScreen.InfoPopup)
                    {
                        // The info popup has no callback; only this one key gets a suffix before
                        // translation.
                        string messageToDisplay = message.InfoPopupLocKey;

                        if (messageToDisplay == "Error_Disconnected_Controller")
                            messageToDisplay = messageToDisplay + "_PS4";

                        screenManager.ShowGenericPopup(string.Empty,
                            LocalizationManager.GetTermTranslation(messageToDisplay),
                            null,
                            false, false, null, null, false, false, .5f, false, false, false);
                    }
                    else if (((EScreen)popupType) == EScreen.CampaignConfirm)
                    {
                        // This skips a repeat of the campaign popup whose key is already current
                        // while a battle view exists. The key is stored next so that the following
                        // message with the same key is skipped.
                        if (GameManager.Instance.CurrentCampaignConfirmPopupLocKey == message.InfoPopupLocKey && GameManager.Instance.BattleView != null)
                            return;

                        GameManager.Instance.CurrentCampaignConfirmPopupLocKey = message.InfoPopupLocKey;

                        var boldCloseTag = new string[1] { "</b>" };

                        // Work around: Is a campaign tutorial link? Replace locText by playLink version if the replace locText exists.
                        string locText = message.InfoPopupLocKey;

                        // Only these five keys are redirected to a suffixed key, before
                        // translation; every other key is used as received.
                        switch (locText)
                        {
                            case "Campaign_Mission_08_Turn_01_Task_01_Start":
                            case "Campaign_Mission_03_Turn_02_Task_02_End":
                            case "Campaign_Mission_04_Turn_01_Task_02_End":
                            case "Campaign_Mission_04_Turn_01_Task_02_Start":
                            case "Campaign_Mission_01_Turn_01_Task_06_End":
                                locText = locText + "_PlayLink";
                                break;
                        }

                        // A confirm text of exactly "??" is handled like an empty one.
                        bool isOKBtn = message.ConfirmBtnText == "??";
                        // Empty or "??" gives the translated "GameScreen_Turn_Ok" term; any other
                        // confirm text is shown as received, untranslated.
                        string okText = string.IsNullOrEmpty(message.ConfirmBtnText) ? LocalizationManager.GetTermTranslation("GameScreen_Turn_Ok") : isOKBtn ? LocalizationManager.GetTermTranslation("GameScreen_Turn_Ok") : message.ConfirmBtnText;

                        // Keys without "Campaign_" show their translation as the body with no
                        // title; every branch here answers with MenuIndex 0 on the Confirm popup.
                        if (!locText.Contains("Campaign_"))
                        {
                            string text = LocalizationManager.GetTermTranslation(locText);
                            screenManager.ShowGenericPopup(string.Empty, text,
                                (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.Confirm, MenuIndex = 0 }); },
                                true, false, okText, null, false, false, .5f, false, false, true);
                        }
                        else if (!string.IsNullOrEmpty(locText))
                        {
                            string term = LocalizationManager.GetTermTranslation(locText);

                            // With no translation found, the stored key is cleared so a later
                            // message with the same key is not skipped, and the raw key is shown
                            // as the text.
                            if (term == null)
                            {
                                GameManager.Instance.CurrentCampaignConfirmPopupLocKey = null;

                                screenManager.ShowGenericPopup(string.Empty, locText,
                                    (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.Confirm, MenuIndex = 0 }); },
                                    true, false, okText, null, false, false, .5f, true, false, false);
                            }
                            else
                            {
                                // The split stops at the first "</b>" into at most two parts. For
                                // example, "<b>Goal</b>Sink ships" gives "<b>Goal" and "Sink
                                // ships", so the title below becomes "Goal".
                                var words = term.Split(boldCloseTag, 2, StringSplitOptions.None);

                                if (words.Length == 1)
                                {
                                    // No "</b>" in the term: the whole term is the body and there
                                    // is no title.
                                    term = words[0];

                                    screenManager.ShowGenericPopup(string.Empty, term,
                                        (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.Confirm, MenuIndex = 0 }); },
                                        true, false, okText, null, false, false, .5f, true, false, false);
                                }
                                else
                                {
                                    // The title is the text before the first "</b>" with its first
                                    // three characters removed; the body is everything after it.
                                    var title = words[0].Remove(0, 3);
                                    term = words[1];

                                    screenManager.ShowGenericPopup(title, term,
                                        (bool b) => { MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection() { Popup = GamePopup.Confirm, MenuIndex = 0 }); },
                                        true, false, okText, null, false, true, 1.5f, true, false, false);
                                }
                            }
                        }
                    }
                    else if (((EScreen)popupType) == EScreen.YourTurnPopup)
                    {
                        // The turn popup is only handled while the in-game screen exists.
                        if (MonoSingleton<ScreenManager>.Instance.GetScreen<InGameScreen>(EScreen.InGame) != null)
                        {
                            // Outside the Remote network state the turn owner is compared with the
                            // local player. For example, local player Id 0 matches a PlayerTurn
                            // value of 1.
                            if (GameManager.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote)
                            {
                                // Assert that the current player is the overriding player so the turn screen
                                // will be displayed. Otherwise, nothing will happen...
                                if (GameManager.Instance.LocalPlayer.Id + 1 == (byte)GameManager.Instance.Battle.PlayerTurn.Value)
                                {
                                    // Campaign battles and the ClashAtSea mode pass the message's
                                    // income to the popup; other battles show it without a
                                    // parameter.
                                    if (GameManager.Instance.Battle.BattleType == EBattle.Campaign || GameManager.Instance.Battle.GameMode == EGameMode.ClashAtSea)
                                        screenManager.ShowWithParameter(EScreen.YourTurnPopup, message.Income);
                                    else
                                        screenManager.Show((EScreen)popupType);
                                }
                            }
                            else
                            {
                                // Assert that the current player is the overriding player so the turn screen
                                // will be displayed. Otherwise, nothing will happen...
                                if (GameManager.Instance.Battle.PlayerTurn.Value == EPlayerTurn.Player1)
                                {
                                    // In the Remote state the popup shows only on Player1's turn.
                                    if (GameManager.Instance.Battle.BattleType == EBattle.Campaign || GameManager.Instance.Battle.GameMode == EGameMode.ClashAtSea)
                                        screenManager.ShowWithParameter(EScreen.YourTurnPopup, message.Income);
                                    else
                                        screenManager.Show((EScreen)popupType);
                                }
                            }
                        }
                    }
                    else if (((EScreen)popupType) == EScreen.HotSpotInfo)
                        screenManager.ShowWithParameter((EScreen)popupType, screenType == EScreen.Options);
                    else
                        screenManager.Show((EScreen)popupType);
                }
            }
        }
        else
        {
            // With no mapped popup, every popup-layer screen except Help popups is hidden. Each
            // screen here is cast to PopupScreen.
            foreach (BaseScreen screen in screenManager.GetAllScreenFromLayer(EScreenLayers.Popup))
            {
                // A generic popup flagged DoNotHide stops the loop and returns, so popups after it
                // in the list stay open too.
                if (((PopupScreen)screen).PopupType == GamePopup.Generic && screen.GetComponent<GenericPopup>().DoNotHide)
                    return;

                if (((PopupScreen)screen).PopupType != GamePopup.Help)
                    screenManager.Hide(screen.ScreenId);
            }
        }
    }

    /// <summary>
    /// Coroutine selecting a panel when a screen is instantiated.
    /// <para>Specified screen type and panel type name can be found in the <code>PlayLinkMessageGameState</code>.</para>
    /// </summary>
    /// <param name="screenType">Screen type where the panel is defined.</param>
    /// <param name="panelTypeName">Panel to select in the given screen.</param>
    /// <returns></returns>
    private static IEnumerator SelectedPanelWhenScreenIsInstantiated(EScreen screenType, string panelTypeName)
    {
        // Polls once per frame through the ScreenManager singleton, not the instance that started
        // it. It keeps waiting for as long as no MenuScreen is found for the type, then selects
        // the panel once and ends.
        while (true)
        {
            MenuScreen menu = ToolkitUI.ScreenManagement.ScreenManager.Instance.GetScreen<MenuScreen>(screenType);

            if (menu == null)
            {
                yield return null;
                continue;
            }

            else
            {
                menu.OnPanelSelected(panelTypeName);
                break;
            }
        }
    }

    /// <summary>
    /// Convert game screen type to app screen type.
    /// </summary>
    /// <param name="gameScreenType">Game screen type to translate.</param>
    /// <param name="genericGameScreenType">Generic game screen type to translate (ignored if gameScreeType isn't Generic)</param>
    /// <returns>App screen type.</returns>
    private static EScreen? GameScreenToAppScreen(GameScreen gameScreenType, GameGenericScreen genericGameScreenType)
    {
        // Several game screens share one app screen; for example, Splash, Loading, SaveWarning,
        // EpilepsyWarningScreen and PlayLink all map to Loading.
        switch (gameScreenType)
        {
            case GameScreen.MainMenu: return EScreen.MainMenu;
            case GameScreen.SelectFleet:
            case GameScreen.MultiplayerSelectFleet: return EScreen.FleetSelection;
            case GameScreen.CouchBattle:
            case GameScreen.ClassicBattle:
            case GameScreen.CouchPlacement: return EScreen.InGame;
            case GameScreen.CouchResult: return EScreen.GameResult;
            case GameScreen.Splash:
            case GameScreen.Loading:
            case GameScreen.SaveWarning:
            case GameScreen.EpilepsyWarningScreen:
            case GameScreen.PlayLink: return EScreen.Loading;

            case GameScreen.Generic:
            {
                // The generic sub-type is only read when the screen type is Generic. An unknown
                // sub-type logs an error and returns null, as does an unknown screen type below.
                switch (genericGameScreenType)
                {
                    case GameGenericScreen.PlaySelectMode: return EScreen.LocalOnlineMenu;
                    case GameGenericScreen.Play: return EScreen.GameModeMenu;
                    case GameGenericScreen.Rewards: return EScreen.Rewards;
                    case GameGenericScreen.MultiplayerSelectPublicPrivate:
                    case GameGenericScreen.MultiplayerSearchPlayer: return EScreen.MultiplayerSelectPublicPrivate;
                    case GameGenericScreen.Profile: return EScreen.Profile;
                    case GameGenericScreen.Leaderboards: return EScreen.Leaderboards;
                    case GameGenericScreen.Statistics: return EScreen.Statistics;
                    case GameGenericScreen.Options: return EScreen.Options;
                    case GameGenericScreen.Settings: return EScreen.Settings;
                    case GameGenericScreen.Credits: return EScreen.Credit;
                    default:
                        Debug.LogErrorFormat("[GameScreenToAppScreen] Unsupported generic screen type: {0}", genericGameScreenType);
                        return null;
                }
            }
        }

        Debug.LogErrorFormat("[GameScreenToAppScreen] Unsupported screen type: {0}", gameScreenType);

        return null;
    }

    /// <summary>
    /// Convert game popup type to app screen type.
    /// </summary>
    /// <param name="gamePopupType">Game popup type to translate.</param>
    /// <returns>App popup type.</returns>
    private static EScreen? GamePopupToAppScreen(GamePopup gamePopupType)
    {
        // Unlike the screen mapping, an unknown popup returns null without logging. The caller
        // treats null as "no popup" and hides the open popups.
        switch (gamePopupType)
        {
            case GamePopup.Difficulty: return EScreen.DifficultyPopup;
            case GamePopup.TurnBegin: return EScreen.YourTurnPopup;
            case GamePopup.Pause: return EScreen.PausePopup;
            case GamePopup.DoNotDisplayOnPlayLink: return EScreen.DoNotDisplayOnPlayLink;
            case GamePopup.InGameConfirm: return EScreen.InGameConfirm;
            case GamePopup.UplayRegister: return EScreen.UplayRegister;
            case GamePopup.UplayWelcomeBack: return EScreen.UplayWelcomeBack;
            case GamePopup.Info: return EScreen.InfoPopup;
            case GamePopup.Confirm: return EScreen.CampaignConfirm;
            case GamePopup.PauseSettings: return EScreen.SettingsPopup;
            case GamePopup.HotSpotInfo: return EScreen.HotSpotInfo;
            default: return null;
        }
    }

    #endregion
}
