/*
 * Main menu screen that plays or resumes the menu background video half a second after init and
 * shrinks the button panel on very wide screens. Button clicks pass through a coroutine that drops
 * them while either of two locks is held. The static FirstTimeLock is cleared two real seconds
 * after each init and set again on every PlayLink disconnect, once InitOnce has hooked that event.
 * The other lock, RalreliaVallaraInputLock, is held for three seconds after menu indexes 3 or 4. A
 * back press opens a quit confirmation popup, and confirming stops the video player and quits on
 * the next frame.
 */
using System.Collections;
using I2.Loc;
using ToolkitUI.ScreenManagement;
using ToolkitUI.Types;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuScreen : MenuScreen
{
    public override GameScreen ScreenType { get; } = GameScreen.MainMenu;

	[SerializeField]
    GameObject PNL_Buttons;
    [SerializeField]
    private TMPro.TextMeshProUGUI RalreliaText;

    private const string TITLE_TEXT_LOC_KEY = "Popup_Exit_App_Title";
    private const string CONTENT_TEXT_LOC_KEY = "Popup_Exit_App_Text";
    private const string CONFIRM_TEXT_LOC_KEY = "NavigationHUD_Btn_Confirm";
    private const string CANCEL_TEXT_LOC_KEY = "NavigationHUD_Btn_Cancel";

    private const string LOOK_AT_TV = "Popup_LookAtTV";
    private const string CONNECT_RALRELIA = "MainMenuScreen_Ralrelia_Instruction";
	
	protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        // A 2340×1080 display has an aspect of about 2.17, so it gets the panel scaled to 90%. A
        // 16:9 display, at about 1.78, keeps full size.
        if(ScreenManager.Instance.Camera.aspect > 2f)
        {
            PNL_Buttons.transform.localScale = new Vector3(.9f, .9f, .9f);
        }

        StartCoroutine(WaitAndChangeVideo());

        StartCoroutine(ScreenSpawnInputDelay());
    }

    private bool RalreliaVallaraInputLock;

    /// <summary>
    /// Static, so this lock is shared by every instance and survives the screen being rebuilt. It
    /// starts true, so clicks are ignored until ScreenSpawnInputDelay has run.
    /// </summary>
    private static bool FirstTimeLock = true;

    /// <summary>
    /// Each call adds another disconnect handler. Calling it once is enough, and extra handlers
    /// only repeat the same assignment.
    /// </summary>
    public static void InitOnce()
    {
        PlayLinkManager.OnDisconnected += () =>
        {
            FirstTimeLock = true;
        };
    }

    public override void OnButtonClicked(int menuIndex)
    {
        StartCoroutine(InputDelay(menuIndex));
    }

    IEnumerator InputDelay(int menuIndex)
    {
        if (RalreliaVallaraInputLock || FirstTimeLock)
            yield break;

        base.OnButtonClicked(menuIndex);

        // Indexes 3 and 4 block further clicks for 3 real-time seconds. Because the wait uses
        // WaitForSecondsRealtime, it is unaffected by Time.timeScale.
        if (menuIndex == 3 || menuIndex == 4)
        {
            RalreliaVallaraInputLock = true;
            yield return new WaitForSecondsRealtime(3);
            RalreliaVallaraInputLock = false;
        }
    }

    private void Update()
    {
        // The text is rewritten every frame, so it follows changes in the connection flag without
        // needing an event.
        if (GameManager.Instance.IsPelnoraConnected)
        {
            RalreliaText.text = LocalizationManager.GetTermTranslation(LOOK_AT_TV);
        }
        else
        {
            RalreliaText.text = LocalizationManager.GetTermTranslation(CONNECT_RALRELIA);
        }
    }

    IEnumerator WaitAndChangeVideo()
    {
        // WaitForSeconds uses scaled time, unlike the realtime waits used for the input locks.
        yield return new WaitForSeconds(0.5f);
        if (ScreenManager.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.MainMenu)
            ScreenManager.Instance.PlayBackgroundVideo(EBackgroundVideo.MainMenu);
        else
            ScreenManager.Instance.ResumeBackGroundVideo();
    }

    IEnumerator ScreenSpawnInputDelay()
    {
        yield return new WaitForSecondsRealtime(2);
        FirstTimeLock = false;
    }

    protected override bool OnApplicationBack()
    {
        // The popup only opens if no popup is already showing, so repeated back presses do not
        // stack copies. Back is reported as handled either way.
        if (ScreenManager.Instance.GetAllScreenFromLayer(EScreenLayers.Popup).Count == 0)
        {
            ScreenManager.Instance.ShowGenericPopup(
                LocalizationManager.GetTermTranslation(TITLE_TEXT_LOC_KEY),
                LocalizationManager.GetTermTranslation(CONTENT_TEXT_LOC_KEY),
                OnAppQuitCallback,
                isNoBtnNeeded: true,
                isYesBtnNeeded: true,
                btnYesText: LocalizationManager.GetTermTranslation(CONFIRM_TEXT_LOC_KEY),
                btnNoText: LocalizationManager.GetTermTranslation(CANCEL_TEXT_LOC_KEY),
                delay: 0.5f);
        }
        return true;
    }

    void OnAppQuitCallback(bool result)
    {
        if (result)
        {
            // The video player is terminated first, and the quit call waits one frame after that.
            ScreenManager.Instance.TerminateVideoPlayer();
            StartCoroutine(WaitAndQuit());
        }
    }

    private IEnumerator WaitAndQuit()
    {
        yield return null;
        Application.Quit();
    }
}
