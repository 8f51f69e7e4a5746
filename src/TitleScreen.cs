using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using ToolkitAudio;
using I2.Loc;
using ToolkitInput;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TitleScreen Mod
/// Add a disconnection messages and additional controls
/// </summary>
[AddComponentMenu(" Modding / UI / Title / Title Screen")]
public class TitleScreen : MenuScreen
{
    private const string TITLE_TEXT_LOC_KEY = "Popup_Exit_App_Title";
    private const string CONTENT_TEXT_LOC_KEY = "Popup_Exit_App_Text";
    private const string CONFIRM_TEXT_LOC_KEY = "NavigationHUD_Btn_Confirm";
    private const string CANCEL_TEXT_LOC_KEY = "NavigationHUD_Btn_Cancel";

    /// <summary>
    /// TCP listening port.
    /// </summary>
    public const int TCP_PORT = 6789;

    /// <summary>
    /// Maximum time for a search.
    /// </summary>
    public const float MAX_SEARCH_TIMEOUT = 30f;

    [SerializeField]
    private TitleScreenPanel[] StatePanelsForInspector;

    /// <summary>
    /// Prefab of the network information GameObject
    /// </summary>
    [SerializeField]
    private ConnectionInfo ServerConnectionBtnPrefab;

    /// <summary>
    /// The list where the gameobjects are instanciated
    /// </summary>
    [SerializeField]
    private ToggleGroup ConnectionList;

    /// <summary>
    /// The input field to enter an IP address to connect
    /// </summary>
    [SerializeField]
    private InputField ipField;

    /// <summary>
    /// The start button
    /// </summary>
    [SerializeField]
    private Button StartButton;

    /// <summary>
    /// The mode button
    /// </summary>
    [SerializeField]
    private Button ModeButton;

    /// <summary>
    /// The button to confirm connection
    /// </summary>
    [SerializeField]
    private Button ConnectButton;

    /// <summary>
    /// The button to trigger a refresh of the server list
    /// </summary>
    [SerializeField]
    private Button RefreshButton;

    /// <summary>
    /// The gameobject responcible for blocking ui when connection and in loading state
    /// </summary>
    [SerializeField]
    private GameObject ConnectionLoadingBlocker;

    /// <summary>
    /// The text when disconnec
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI DisconnectTitle;

    /// <summary>
    /// The text when disconnect
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI DisconnectContent;

    /// <summary>
    /// The search timeout coroutine.
    /// </summary>
    private Coroutine SearchTimeOutCoroutine;

    /// <summary>
    /// State panels.
    /// </summary>
    private readonly Dictionary<TitleScreenState, GameObject> m_StatePanels = new Dictionary<TitleScreenState, GameObject>();

    /// <summary>
    /// Current screen state.
    /// </summary>
    private TitleScreenState CurrentState;

    /// <summary>
    /// Whether a connection to a server was started from the list.
    /// </summary>
    private bool WasConnectionStarted;

    /// <summary>
    /// The screen type.
    /// </summary>
    public override GameScreen ScreenType { get; } = GameScreen.Splash;

    void Start()
    {
        // The IP field starts hidden, so OnModeInfoPressed uses discovery until the field is shown
        // and filled in.
        ipField.gameObject.SetActive(false);

        //adding existing behaviours
        foreach (TitleScreenPanel panel in StatePanelsForInspector)
        {
            // If a state appears twice in the inspector array, the later entry replaces the
            // earlier one.
            m_StatePanels[panel.State] = panel.Panel;
        }
        // The inspector array is released once its entries are copied into the dictionary.
        StatePanelsForInspector = null;

        SetState(TitleScreenState.PressStart);
    }

    /// <summary>
    /// Initialize the state.
    /// </summary>
    /// <param name="aParameter">State parameter.</param>
    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);

        if (aParameter != null)
        {
            // Disconnected goes through the disconnect handler so the reason text is filled in as
            // well.
            if ((TitleScreenState)aParameter == TitleScreenState.Disconnected)
            {
                PlayLinkManager_OnDisconnected();
            }
            else
            {
                SetState((TitleScreenState)aParameter);
            }
        }
        // Both handlers are added each time OnInit runs but removed only once in OnDestroy.
        StartCoroutine(WaitAndChangeVideo());
        PlayLinkManager.OnDisconnected += PlayLinkManager_OnDisconnected;
        PlayLinkManager.OnNewServerDiscovered += AddNewServer;
    }

    /// <summary>
    /// Wait for the HUD animation of cable plugin and change video to video menu
    /// </summary>
    /// <returns>coroutine end</returns>
    private IEnumerator WaitAndChangeVideo()
    {
        // The half-second wait lets the HUD animation play before the video changes.
        yield return new WaitForSeconds(0.5f);
        if (MonoSingleton<ScreenManager>.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.MainMenu)
            MonoSingleton<ScreenManager>.Instance.PlayBackgroundVideo(EBackgroundVideo.MainMenu);
        else
            MonoSingleton<ScreenManager>.Instance.ResumeBackGroundVideo();
    }

    void Update()
    {
        // Every frame, all popups except the generic one are hidden, and so is the whole HUD
        // layer. A popup still being created has no id yet (it would read as Title), so it is
        // left until its Init.
        List<BaseScreen> allPopups = MonoSingleton<ScreenManager>.Instance.GetAllScreenFromLayer(EScreenLayers.Popup);
        if (allPopups.Count > 0)
        {
            for (int i = 0; i < allPopups.Count; i++)
            {
                if (((IBaseScreen)allPopups[i]).IsInitialized && allPopups[i].ScreenId != EScreen.GenericPopup)
                    MonoSingleton<ScreenManager>.Instance.HideInstant(allPopups[i].ScreenId);
            }
        }
        MonoSingleton<ScreenManager>.Instance.HideInstantAllScreenFromLayer(EScreenLayers.Hud);
    }

    private void OnDestroy()
    {
        PlayLinkManager.OnDisconnected -= PlayLinkManager_OnDisconnected;
        PlayLinkManager.OnNewServerDiscovered -= AddNewServer;
    }

    /// <summary>
    /// Handle disconnection event
    /// </summary>
    private void PlayLinkManager_OnDisconnected()
    {
        // The state is set first. The reason text follows, and None leaves the previous text in
        // place.
        SetState(TitleScreenState.Disconnected);
        switch (GameManager.Instance.DisconnectionReason)
        {
            case EDisconnectReason.None:
                break;

            case EDisconnectReason.Full:
                DisconnectTitle.text = LocalizationManager.GetTermTranslation("Popup_RoomFull_Title");
                DisconnectContent.text = LocalizationManager.GetTermTranslation("Popup_RoomFull_Text");
                break;

            case EDisconnectReason.InvalidMode:
                DisconnectTitle.text = LocalizationManager.GetTermTranslation("Popup_Player1_NotAvailable_Title");
                DisconnectContent.text = LocalizationManager.GetTermTranslation("Popup_Player1_NotAvailable_Text");
                break;

            case EDisconnectReason.UpdatePS4:
                DisconnectTitle.text = string.Empty;
                DisconnectContent.text = LocalizationManager.GetTermTranslation("Popup_WrongVersion_Console");
                break;

            case EDisconnectReason.UpdateApplication:
                DisconnectTitle.text = string.Empty;
                DisconnectContent.text = LocalizationManager.GetTermTranslation("Popup_WrongVersion_Mobile");
                break;

            case EDisconnectReason.UsingTwoControllers:
                DisconnectTitle.text = LocalizationManager.GetTermTranslation("Popup_RoomFull_Title");
                DisconnectContent.text = LocalizationManager.GetTermTranslation("Popup_Disconnect_Too_Many_Controllers_Text");
                break;

            case EDisconnectReason.NoInputTypeSelected:
                DisconnectTitle.text = LocalizationManager.GetTermTranslation("Popup_Choose_Controller_Title");
                DisconnectContent.text = LocalizationManager.GetTermTranslation("Popup_Choose_Controller_Text");
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Set the current state.
    /// </summary>
    private void SetState(TitleScreenState state)
    {
        CurrentState = state;
        // Every state change clears the connection flag, so back navigation from the list is
        // allowed again.
        WasConnectionStarted = false;
        foreach (KeyValuePair<TitleScreenState, GameObject> entry in m_StatePanels)
        {
            if (entry.Value != null)
            {
                // A null panel is skipped, and every other panel is shown only when it belongs to
                // the new state.
                entry.Value.SetActive(entry.Key == state);
            }
        }

        if (state == TitleScreenState.ConnectionList)
        {
            // Entering the list removes the loading blocker that OnConnection turned on.
            ConnectionLoadingBlocker.SetActive(false);
        }

        if (state == TitleScreenState.PressStart)
        {
            //re-enable buttons
            ModeButton.interactable = true;
            StartButton.interactable = true;
            //for disconnection, if player already exit menu
            GameManager.Instance.ResetProfileSettingFlow();
        }
    }

    /// <summary>
    /// Called when user press the start button
    /// </summary>
    public void OnStartGamePressed()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
        SetState(TitleScreenState.ModeInfo);
    }
    /// <summary>
    /// Called when the user press "confirm" in ModeInfo Screen
    /// </summary>
    public void OnModeInfoPressed()
    {
        // A typed address connects directly without a search or timeout. An empty field starts
        // discovery.
        if (!string.IsNullOrEmpty(ipField.text))
        {
            //Manual ip connection
            MonoSingleton<PlayLinkManager>.Instance.Connect(ipField.text, TCP_PORT);
        }
        else
        {
            //Start discovery
            SetState(TitleScreenState.Searching);
            // Old server entries are removed before searching so the list holds no duplicates.
            foreach (Transform child in ConnectionList.transform)
            {
                Destroy(child.gameObject);
            }
            // Any earlier timeout is stopped first so only one timeout runs.
            StopSearchTimeout();
            SearchTimeOutCoroutine = StartCoroutine(SearchTimeout());

            MonoSingleton<PlayLinkManager>.Instance.Discover(TCP_PORT);
            MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
        }
    }

    /// <summary>
    /// Called when returning to Press Start (result of different retour)
    /// </summary>
    public void OnReturnToPressStart()
    {
        // The reason is cleared so a later disconnect with no reason does not show stale text.
        GameManager.Instance.DisconnectionReason = EDisconnectReason.None;
        SetState(TitleScreenState.PressStart);
        StopSearchTimeout();
    }

    /// <summary>
    /// Refresh servers
    /// </summary>
    public void OnRefresh()
    {
        // Refreshing is allowed only while no socket exists, so it cannot interrupt a connection.
        if (MonoSingleton<PlayLinkManager>.Instance.Socket == null)
        {
            MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
            StopSearchTimeout();
            MonoSingleton<PlayLinkManager>.Instance.StopDiscovery();
            MonoSingleton<PlayLinkManager>.Instance.Discover(TCP_PORT);
            // Old entries are cleared only while the list is visible.
            if (CurrentState == TitleScreenState.ConnectionList)
            {
                foreach (Transform child in ConnectionList.transform)
                {
                    Destroy(child.gameObject);
                }
            }
            SetState(TitleScreenState.Searching);
            // StopSearchTimeout has already cleared the previous coroutine, so only one timeout
            // runs.
            SearchTimeOutCoroutine = StartCoroutine(SearchTimeout());
        }
    }

    /// <summary>
    /// Actually connect to the selected server
    /// </summary>
    public void OnConnection()
    {
        WasConnectionStarted = true;
        // Connect and Refresh are locked for 5 seconds so repeated presses do not flood the
        // server.
        StartCoroutine(ButtonCooldown(new Button[] { ConnectButton, RefreshButton }, 5f));
        ConnectionLoadingBlocker.SetActive(true);
        // A later discovery reply would bring the list back and drop the blocker mid-connection.
        MonoSingleton<PlayLinkManager>.Instance.StopDiscovery();
        // First() expects a selected toggle. AddNewServer selects the first entry it adds.
        ConnectionInfo server = ConnectionList.ActiveToggles().First().GetComponent<ConnectionInfo>();
        MonoSingleton<PlayLinkManager>.Instance.Connect(server.ServerIp, TCP_PORT);
    }

    /// <summary>
    /// Stop discovery.
    /// </summary>
    public void OnStopSearch()
    {
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
        SetState(TitleScreenState.PressStart);
        MonoSingleton<PlayLinkManager>.Instance.StopDiscovery();
        StopSearchTimeout();
    }

    /// <summary>
    /// Adds a new server to the list.
    /// </summary>
    /// <param name="s">Responding application and version string.</param>
    public void AddResponseTest(string s)
    {
        AddNewServer(s, "192.168.1.1");
    }

    /// <summary>
    /// Adds the response of the discovery protocol to the list.
    /// </summary>
    /// <param name="serverName">Server name.</param>
    /// <param name="serverIp">Server IP address.</param>
    private void AddNewServer(string serverName, string serverIp)
    {
        // Replies that arrive outside a search are ignored, and the timeout is stopped.
        if (CurrentState != TitleScreenState.Searching && CurrentState != TitleScreenState.ConnectionList)
        {
            StopSearchTimeout();
            return;
        }
        if (serverIp == "0.0.0.0")
        {
            SetState(TitleScreenState.ConnectionNoResult);
        }
        else
        {
            //Create and activate the UI gameobject
            SetState(TitleScreenState.ConnectionList);
            ConnectionInfo newBtn = Instantiate(ServerConnectionBtnPrefab, ConnectionList.transform);
            newBtn.ServerName.text = serverName;
            newBtn.ServerIp = serverIp;
            Toggle toggle = newBtn.GetComponent<Toggle>();
            toggle.group = ConnectionList;
            toggle.onValueChanged.AddListener(isOn => {
                if (isOn)
                    MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
            });
            // Only the first server added is selected automatically, so the user's later choice is
            // kept.
            if (!ConnectionList.AnyTogglesOn())
            {
                toggle.isOn = true;
            }
        }
        // Any reply, with or without a server, ends the timeout. Later replies are still added.
        StopSearchTimeout();
    }

    private void StopSearchTimeout()
    {
        if (SearchTimeOutCoroutine != null)
        {
            StopCoroutine(SearchTimeOutCoroutine);
            SearchTimeOutCoroutine = null;
        }
    }

    /// <summary>
    /// Manage timeout cooldown.
    /// </summary>
    private IEnumerator SearchTimeout()
    {
        // The wait uses real time, so changes to timeScale do not stretch the 30 s search.
        yield return new WaitForSecondsRealtime(MAX_SEARCH_TIMEOUT);
        MonoSingleton<PlayLinkManager>.Instance.StopDiscovery();
        SetState(TitleScreenState.ConnectionNoResult);
    }
    /// <summary>
    /// Disable refresh and connection button for an arbitrary amount of time to avoid server spam
    /// </summary>
    /// <returns>delay</returns>
    private IEnumerator ButtonCooldown(Button[] buttons, float delay)
    {
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = false;
        yield return new WaitForSecondsRealtime(delay);
        for (int i = 0; i < buttons.Length; i++)
            buttons[i].interactable = true;
    }
    /// <summary>
    /// Handle application back event.
    /// </summary>
    protected override bool OnApplicationBack()
    {
        // The exit popup opens only from PressStart and only when no popup is already showing.
        if (CurrentState == TitleScreenState.PressStart && MonoSingleton<ScreenManager>.Instance.GetAllScreenFromLayer(EScreenLayers.Popup).Count == 0)
        {
            MonoSingleton<ScreenManager>.Instance.ShowGenericPopup(LocalizationManager.GetTermTranslation(TITLE_TEXT_LOC_KEY),
                    LocalizationManager.GetTermTranslation(CONTENT_TEXT_LOC_KEY),
                    OnAppQuitCallback, true, true, LocalizationManager.GetTermTranslation(CONFIRM_TEXT_LOC_KEY),
                    LocalizationManager.GetTermTranslation(CANCEL_TEXT_LOC_KEY), false, true, 0.5f, false, true, false);
        }
        else if (CurrentState == TitleScreenState.ConnectionList && !WasConnectionStarted || CurrentState == TitleScreenState.Disconnected || CurrentState == TitleScreenState.ModeInfo)
        {
            SetState(TitleScreenState.PressStart);
        }
        else if (CurrentState == TitleScreenState.Searching)
        {
            StopSearchTimeout();
            SetState(TitleScreenState.PressStart);
        }
        else
        { 
            // Returning false passes an unhandled back event on to the caller.
            return false;
        }
        return true;
    }

    /// <summary>
    /// The popup callback.
    /// </summary>
    /// <param name="result">If user pressed ok or not.</param>
    private void OnAppQuitCallback(bool result)
    {
        if (result)
        {
            // The video player is shut down first, and Quit runs one frame later.
            MonoSingleton<ScreenManager>.Instance.TerminateVideoPlayer();
            StartCoroutine(WaitAndQuit());
        }
    }

    private IEnumerator WaitAndQuit()
    {
        yield return null;
        Application.Quit();
    }
}
