/*
 * The screen shown while waiting for the other online player. OnInit fills in the waiting caption,
 * the avatar and the local player's name, then switches the background video after half a second.
 * It also subscribes to player-info updates so the caption refreshes later. Each frame it returns
 * to the title screen if the connection is lost.
 */
using System.Collections;
using I2.Loc;
using TMPro;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// EScreen.WaitingScreen
/// </summary>
public class WaitingScreen : BaseScreen
{
    private const string TITLE_LOC_KEY = "OnlinePlayScreen_Waiting";
    private const string TITLE_TEXT_LOC_KEY = "Popup_Exit_App_Title";
    private const string CONTENT_TEXT_LOC_KEY = "Popup_Exit_App_Text";
    private const string CONFIRM_TEXT_LOC_KEY = "NavigationHUD_Btn_Confirm";
    private const string CANCEL_TEXT_LOC_KEY = "NavigationHUD_Btn_Cancel";
    public TextMeshProUGUI WaitingForText;
    public RawImage Avatar;
    public TextMeshProUGUI PlayerName;

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        
        // The translated term is used as a format string, with the other player's name as its
        // first argument.
        WaitingForText.text = string.Format(LocalizationManager.GetTermTranslation(TITLE_LOC_KEY), MonoSingleton<GameManager>.Instance.OtherPlayer.Name.Value);
        Avatar.texture = MonoSingleton<GameManager>.Instance.GetPlayerAvatar();
        Color tempColor = Avatar.color;
        // Sets alpha to 1 so the avatar is fully opaque, whatever alpha the image had before.
        tempColor.a = 1;
        Avatar.color = tempColor;
        PlayerName.text = MonoSingleton<GameManager>.Instance.LocalPlayer.Name.Value;
        StartCoroutine(WaitAndChangeVideo());
        // The event is static, so the matching unsubscribe in OnDestroy stops it from calling into
        // a destroyed screen.
        GameManager.OnPlayerInfoReceived += GameManager_OnPlayerInfoReceived;
    }

    private IEnumerator WaitAndChangeVideo()
    {
        yield return new WaitForSeconds(0.5f);
        // Starts the water video only when a different one is current. If the water video is
        // already current, it resumes it instead.
        if (MonoSingleton<ScreenManager>.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.EmptyWaterBackground)
        {
            MonoSingleton<ScreenManager>.Instance.PlayBackgroundVideo(EBackgroundVideo.EmptyWaterBackground);
        }
        else
        {
            MonoSingleton<ScreenManager>.Instance.ResumeBackGroundVideo();
        }
    }

    private void OnDestroy()
    {
        GameManager.OnPlayerInfoReceived -= GameManager_OnPlayerInfoReceived;
    }

    private void Update()
    {
        // Checked every frame. A lost connection sends the player to the title screen without
        // recording history.
        if (!MonoSingleton<PlayLinkManager>.Instance.IsConnected)
        {
            MonoSingleton<ScreenManager>.Instance.Show(EScreen.Title, EScreenHistory.None);
        }
    }

    /// <summary>
    /// Button OnClick
    /// </summary>
    public void OnEditProfile()
    {
        MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnEditProfile, true);
        if (MonoSingleton<ScreenManager>.Instance.ShowInstant(EScreen.EditProfile))
        {
            // Runs on GameManager, so the coroutine continues after this screen is replaced. It
            // starts only when ShowInstant reports success.
            MonoSingleton<GameManager>.Instance.StartCoroutine(MonoSingleton<GameManager>.Instance.ProfileEditStarter());
        }
    }

    private void GameManager_OnPlayerInfoReceived(int playerId)
    {
        if (playerId == MonoSingleton<GameManager>.Instance.OtherPlayer.Id)
        {
            WaitingForText.text = string.Format(LocalizationManager.GetTermTranslation(TITLE_LOC_KEY), MonoSingleton<GameManager>.Instance.OtherPlayer.Name.Value);
        }
    }
    
    protected override bool OnApplicationBack()
    {
        // Opens the exit popup only when no popup is showing, so repeated back presses do not
        // stack popups.
        if (MonoSingleton<ScreenManager>.Instance.GetAllScreenFromLayer(EScreenLayers.Popup).Count == 0)
        {
            MonoSingleton<ScreenManager>.Instance.ShowGenericPopup(LocalizationManager.GetTermTranslation(TITLE_TEXT_LOC_KEY), LocalizationManager.GetTermTranslation(CONTENT_TEXT_LOC_KEY), OnAppQuitCallback, true, true, LocalizationManager.GetTermTranslation(CONFIRM_TEXT_LOC_KEY), LocalizationManager.GetTermTranslation(CANCEL_TEXT_LOC_KEY));
        }

        return true;
    }

    private void OnAppQuitCallback(bool result)
    {
        // The app quits only when the popup passes true.
        if (result)
            Application.Quit();
    }
}
