/*
 * Keeps the matchmaking title and the opponent profile in sync with
 * GameManager.OnPlayerInfoReceived and the OnOnlineStatusUpdate global event. Both subscriptions
 * are added in Start and removed in OnDestroy. Start also replays the status message cached in
 * CachingManager, so a panel created after a status change still shows it. Each status maps to one
 * localized title, and the invite panel is shown only for non-public sessions; Update hides it
 * once two players are present. An invite sends an Action1 input through PlayLinkManager and is
 * then blocked for one real-time second.
 */
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Panel displayed while waiting for an online opponent. It shows the matchmaking status and the opponent profile once received.
/// </summary>
public class OnlineWaitingForAnOpponentPanel : MonoBehaviour
{
    private const string LOC_KEY_CREATING_SESSION = "Online_CreatingSession";
    private const string LOC_KEY_WAITING_FOR_FRIENDS = "OnlinePlayScreen_WaitingFriends";
    private const string LOC_KEY_FAILED = "Menu_Vs_Online_Matchmaking_Failed";
    private const string LOC_KEY_COUNTDOWN = "Menu_Vs_Online_Matchmaking_Countdown";
    private const string LOC_KEY_MATCH_FOUND = "Menu_Vs_Online_Matchmaking_MatchFound";
    private const string LOC_KEY_SEARCHING = "Menu_Vs_Online_Matchmaking_Searching";
    /// <summary>
    /// With a translation T and a countdown of 3, this yields "T 3...".
    /// </summary>
    private const string COUNTDOWN_FORMAT = "{0} {1}...";

    public GameObject InviteConnectionPanel;

    public WaitingForOpponentPlayerData[] PlayerInfoPanel;
    public TextMeshProUGUI TitleText;

    /// <summary>
    /// Prevent Invite Player spamming
    /// </summary>
    private bool AllowInviteInput = true;

    /// <summary>
    /// Click on Connection Panel. Sends an input message to invite friends.
    /// </summary>
    public void OnInviteFriends()
    {
        if (!AllowInviteInput) return;

        // The flag is cleared before sending, so further clicks are dropped until
        // InviteFriendsDelay sets it again.
        AllowInviteInput = false;
        StartCoroutine(InviteFriendsDelay());

        PlayLinkMessageInput message = new PlayLinkMessageInput { InputType = InControl.InputControlType.Action1 };
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, message);
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    private System.Collections.IEnumerator InviteFriendsDelay()
    {
        yield return new WaitForSecondsRealtime(1f);
        AllowInviteInput = true;
    }

    private void OnDisable()
    {
        // Hiding the panel stops InviteFriendsDelay, so the invite input is allowed again here.
        AllowInviteInput = true;
    }

    void Start()
    {
        // Player 0's avatar is mirrored by setting its Y rotation to 180 degrees.
        PlayerInfoPanel[0].FlipPlayerAvatar();

        // Listen
        GameManager.OnPlayerInfoReceived += GameManager_OnPlayerInfoReceived;
        MonoSingleton<EventManager>.Instance.AddListener<PlayLinkMessageOnlineStatusUpdate>(EGlobalEvent.OnOnlineStatusUpdate, OnOnlineStatusUpdate);

        // This is the default title until a cached or live status replaces it.
        TitleText.text = LocalizationManager.GetTermTranslation(LOC_KEY_SEARCHING);

        if (MonoSingleton<CachingManager>.Instance.PreviousOnlineStatusMessage != null)
        {
            OnOnlineStatusUpdate(MonoSingleton<CachingManager>.Instance.PreviousOnlineStatusMessage);
        }
    }

    private void OnDestroy()
    {
        // Stop listening
        GameManager.OnPlayerInfoReceived -= GameManager_OnPlayerInfoReceived;
        MonoSingleton<EventManager>.Instance.RemoveListener<PlayLinkMessageOnlineStatusUpdate>(EGlobalEvent.OnOnlineStatusUpdate, OnOnlineStatusUpdate);
    }

    void Update()
    {
        // This is checked every frame and only hides the invite panel; a later status update can
        // show it again.
        if (MonoSingleton<GameManager>.Instance.PlayerCount.Value == 2)
        {
            InviteConnectionPanel.SetActive(false);
        }
    }

    private void GameManager_OnPlayerInfoReceived(int playerId)
    {
        // Update opponent profile
        if (playerId == 1)
        {
            // Only player 1's panel is filled here; events for player 0 are ignored.
            PlayerInfoPanel[1].AvatarBackground.SetActive(true);
            PlayerInfoPanel[1].Avatar.gameObject.SetActive(true);
            PlayerInfoPanel[1].Avatar.texture = (Texture2D)GameManager.Instance.Players[1].Avatar;
            PlayerInfoPanel[1].PlayerName.text = GameManager.Instance.Players[1].Name.Value;

            // The true argument lets the search include inactive children, so the invite button is
            // disabled even while the panel is hidden.
            InviteConnectionPanel.GetComponentInChildren<Button>(true).interactable = false;
        }
    }

    private void OnOnlineStatusUpdate(PlayLinkMessageOnlineStatusUpdate message)
    {
        switch (message.Status)
        {
            case OnlineStatus.CreatingOnlineSession:
                TitleText.text = LocalizationManager.GetTermTranslation(LOC_KEY_CREATING_SESSION);
                break;

            case OnlineStatus.GameStarting:
                TitleText.text = string.Format(COUNTDOWN_FORMAT, LocalizationManager.GetTermTranslation(LOC_KEY_COUNTDOWN), message.GameStartCountdown);
                break;

            case OnlineStatus.WaitingForFriends:
                TitleText.text = LocalizationManager.GetTermTranslation(LOC_KEY_WAITING_FOR_FRIENDS);
                break;

            case OnlineStatus.Failed:
                TitleText.text = LocalizationManager.GetTermTranslation(LOC_KEY_FAILED);
                break;

            case OnlineStatus.OpponentFound:
                TitleText.text = LocalizationManager.GetTermTranslation(LOC_KEY_MATCH_FOUND);
                break;

            case OnlineStatus.Searching:
                TitleText.text = LocalizationManager.GetTermTranslation(LOC_KEY_SEARCHING);
                break;
        }

        // This runs for every status, including ones the switch does not match, which leave the
        // title unchanged.
        InviteConnectionPanel.SetActive(!message.IsPublic);
    }
}
