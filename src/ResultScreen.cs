/*
 * Shows the end-of-battle results for two players and the buttons that follow. OnInit subscribes
 * to each player's ResultStats and applies any value already present through SetStats. It then
 * binds players to the two ResultScreenPlayerStats panels and picks the campaign or versus
 * buttons. SetStats records hasWon, wasNetworkGame and localPlayerSide, and OnInit reads them
 * right after, so the subscription loop must stay ahead of the panel assignment. The continue
 * buttons and the back action reply by sending PlayLinkManager menu-selection messages.
 */
using System.Collections;
using TMPro;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

public class ResultScreen : MenuScreen
{
    [SerializeField] private ResultScreenPlayerStats m_Player1Stats;
    [SerializeField] private ResultScreenPlayerStats m_Player2Stats;
    [SerializeField] private GameObject ChoseFleetBtn;
    [SerializeField] private GameObject PlayAgainBtn;
    [SerializeField] private GameObject QuitToMenuBtn;
    [SerializeField] private GameObject CampaignBtn1;
    [SerializeField] private GameObject CampaignBtn2;
    [SerializeField] private GameObject VictoryPopup;
    [SerializeField] private Button VictoryPopupContinueButton;
    [SerializeField] private TextMeshProUGUI m_CampaignBtn1Text;
    [SerializeField] private TextMeshProUGUI m_CampaignBtn2Text;
    [SerializeField] private GameObject ResultsPanel;
    [SerializeField] private GameObject CreditsPanel;
    [SerializeField] private Button CreditsContinueBtn;
    [SerializeField] private GameObject ShowProfileBtn;
    private const string tryAgainLocKey = "Campaign_ResolveScreen_TryAgain";
    private const string nextMissionLocKey = "Campaign_ResolveScreen_NextMission";
    private const string continueLocKey = "Campaign_ResultScreenHUD_Continue";

    /// <summary>
    /// Win flag, network flag and local side are written only by SetStats and kept across inits, so
    /// a later OnInit still sees the last result received.
    /// </summary>
    private bool hasWon;
    private bool wasNetworkGame;
    private EVersusSide localPlayerSide;
    public override GameScreen ScreenType => GameScreen.CouchResult;

    public ResultScreen()
    {
    }
    /// <summary>
    /// Both continue buttons send the same continue message. The victory popup hides itself
    /// afterwards, while the credits panel stays visible.
    /// </summary>
    private void Awake()
    {
        VictoryPopupContinueButton.onClick.AddListener(() =>
        {
            OnContinueBtn();
            VictoryPopup.SetActive(false);
        });

        CreditsContinueBtn.onClick.AddListener(() =>
        {
            OnContinueBtn();
        });
    }

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        StartCoroutine(WaitAndChangeVideo());

        // Subscribing covers results that arrive after the screen opens; the immediate check
        // covers ones that arrived before. A repeated init replaces its own handler.
        foreach (Player p in GameManager.Instance.Players)
        {
            p.ResultStats.OnValueChanged -= ResultStats_OnValueChanged;
            p.ResultStats.OnValueChanged += ResultStats_OnValueChanged;
            if (p.ResultStats.Value != null)
            {
                SetStats(p.ResultStats.Value);
            }
        }

        // In a live network game the host puts Players[0] in the first panel, and any other
        // network state swaps them. SetPlayer keeps a name once ForceEditPlayerName has set it, so
        // names written by SetStats above survive this.
        if (GameManager.Instance.Battle.NetworkState != ENetworkGameState.None)
        {
            if (GameManager.Instance.Battle.NetworkState == ENetworkGameState.Host)
            {
                m_Player1Stats.SetPlayer(GameManager.Instance.Players[0]);
                m_Player2Stats.SetPlayer(GameManager.Instance.Players[1]);
            }
            else
            {
                m_Player1Stats.SetPlayer(GameManager.Instance.Players[1]);
                m_Player2Stats.SetPlayer(GameManager.Instance.Players[0]);
            }
        }
        else if (wasNetworkGame)
        {
            if (localPlayerSide == EVersusSide.k_Player1)
            {
                m_Player1Stats.SetPlayer(GameManager.Instance.Players[0]);
                m_Player2Stats.SetPlayer(GameManager.Instance.Players[1]);
            }
            else
            {
                m_Player1Stats.SetPlayer(GameManager.Instance.Players[1]);
                m_Player2Stats.SetPlayer(GameManager.Instance.Players[0]);
            }
        }
        else
        {
            m_Player1Stats.SetPlayer(GameManager.Instance.Players[0]);
            m_Player2Stats.SetPlayer(GameManager.Instance.Players[1]);
        }

        // Versus games hide both campaign buttons and, when not networked, set the labels for the
        // current mode. Campaign games hide the three versus buttons instead.
        if (GameManager.Instance.Battle.BattleType != EBattle.Campaign)
        {
            if (!wasNetworkGame)
            {
                m_Player1Stats.SetStatsName(GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic);
                m_Player2Stats.SetStatsName(GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic);
            }

            CampaignBtn1.SetActive(false);
            CampaignBtn2.SetActive(false);
        }
        else
        {
            PlayAgainBtn.SetActive(false);
            ChoseFleetBtn.SetActive(false);
            QuitToMenuBtn.SetActive(false);
            CampaignBtn1.SetActive(true);
            CampaignBtn2.SetActive(true);
        }
    }

    private IEnumerator WaitAndChangeVideo()
    {
        // After a 0.5 second wait this switches to EmptyWaterBackground. If that video is already
        // current, it is resumed instead of restarted.
        yield return new WaitForSeconds(0.5f);
        if (ScreenManager.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.EmptyWaterBackground)
        {
            ScreenManager.Instance.PlayBackgroundVideo(EBackgroundVideo.EmptyWaterBackground);
        }
        else
        {
            ScreenManager.Instance.ResumeBackGroundVideo();
        }
    }

    protected override bool OnApplicationBack()
    {
        // While the victory popup or credits are up, back sends the same Action1 selection as
        // OnContinueBtn. Either branch reports back as handled.
        if (VictoryPopup.activeSelf || CreditsPanel.activeSelf)
        {
            PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageInput() { InputType = InControl.InputControlType.Action1 });
            return true;
        }
        OnButtonClicked(2);
        return true;
    }

    private void OnDestroy()
    {
        // GameManager may already be gone during teardown, and then no handlers are removed.
        GameManager gameManager = GameManager.Instance;
        if (gameManager != null)
        {
            foreach (Player p in gameManager.Players)
            {
                p.ResultStats.OnValueChanged -= ResultStats_OnValueChanged;
            }
        }
    }

    private void ResultStats_OnValueChanged(ObservablePropertyChangedEventArgs<PlayLinkMessageResultStats> property)
    {
        SetStats(property.Value);
    }

    private void SetStats(PlayLinkMessageResultStats message)
    {
        // A null result zeroes both panels, using the classic layout only in Classic mode.
        if (message == null)
        {
            m_Player1Stats.SetEmptyStats(GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic);
            m_Player2Stats.SetEmptyStats(GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic);
            return;
        }
        wasNetworkGame = message.WasNetworkGame;
        if (message.WasNetworkGame)
        {
            // In a network result, PlayerId 0 marks the local player's own message. It stores side
            // and win and names that side's panel with the local OnlineID. Any other id names its
            // side's panel after OtherPlayer.
            if (message.PlayerId == 0)
            {
                localPlayerSide = message.Side;
                if (message.Side == EVersusSide.k_Player1)
                {
                    m_Player1Stats.ForceEditPlayerName(GameManager.Instance.LocalPlayer.OnlineID);
                }
                else
                {
                    m_Player2Stats.ForceEditPlayerName(GameManager.Instance.LocalPlayer.OnlineID);
                }

                hasWon = message.HasWon;
            }
            else
            {
                if (message.Side == EVersusSide.k_Player1)
                {
                    m_Player1Stats.ForceEditPlayerName(GameManager.Instance.OtherPlayer.Name);
                }
                else
                {
                    m_Player2Stats.ForceEditPlayerName(GameManager.Instance.OtherPlayer.Name);
                }
            }
        }
        else
        {
            // Offline, only the message whose PlayerId matches the local player sets the stored
            // side and win flag.
            if (message.PlayerId == GameManager.Instance.LocalPlayer.Id)
            {
                localPlayerSide = message.Side;
                hasWon = message.HasWon;
            }
        }

        ResultScreenPlayerStats stats;
        // The panel is picked by side. With ShipsDestroyed at -1, labels take the surrender set,
        // SetStats only toggles the winner marker, and SetEmptyStats(true) zeroes the numbers so
        // slot 4 reads "0%".
        if (message.ShipsDestroyed != -1)
        {
            stats = message.Side == EVersusSide.k_Player1 ? m_Player1Stats : m_Player2Stats;
            stats.SetStatsName(GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic);
            stats.SetStats(message, GameManager.Instance.Battle.GameMode.Value == EGameMode.Classic);
        }
        else
        {
            stats = message.Side == EVersusSide.k_Player1 ? m_Player1Stats : m_Player2Stats;
            stats.SetStatsName(false, true);
            stats.SetStats(message, true, true);
            stats.SetEmptyStats(true);
        }

        // In campaign the panel is chosen by PlayerId, and its labels are reset to the
        // reveal-and-miss set. Only the local player's message sets the first button text, using
        // hasWon, which may come from an earlier message. A win reads the continue term when
        // MissionIndex is 29 and next mission otherwise, while a loss reads try again.
        if (GameManager.Instance.Battle.BattleType == EBattle.Campaign)
        {
            stats = message.PlayerId == 0 ? m_Player1Stats : m_Player2Stats;
            stats.SetStatsName(false, false);

            if (message.PlayerId == GameManager.Instance.LocalPlayer.Id)
            {
                if (hasWon)
                {
                    m_CampaignBtn1Text.text = GameManager.Instance.MissionIndex == 29 ? I2.Loc.LocalizationManager.GetTermTranslation(continueLocKey) : I2.Loc.LocalizationManager.GetTermTranslation(nextMissionLocKey);
                }
                else
                {
                    m_CampaignBtn1Text.text = I2.Loc.LocalizationManager.GetTermTranslation(tryAgainLocKey);
                }
            }
            ShowProfileBtn.SetActive(false);
        }
        else
        {
            // Fleet choice and replay appear only for local games, and the profile button only for
            // network games.
            ChoseFleetBtn.SetActive(!message.WasNetworkGame);
            PlayAgainBtn.SetActive(!message.WasNetworkGame);
            ShowProfileBtn.SetActive(message.WasNetworkGame);
        }
    }

    /// <summary>
    /// This does nothing outside a campaign battle, and otherwise swaps the results panel for the
    /// victory popup.
    /// </summary>
    public void ShowCampaignVictoryPopup()
    {
        if (GameManager.Instance.Battle.BattleType != EBattle.Campaign)
        {
            return;
        }

        ResultsPanel.SetActive(false);
        VictoryPopup.SetActive(true);
    }

    /// <summary>
    /// With the same campaign guard, this hides the results panel and the victory popup before
    /// showing the credits.
    /// </summary>
    public void ShowCampaignCredits()
    {
        if (GameManager.Instance.Battle.BattleType != EBattle.Campaign)
        {
            return;
        }

        ResultsPanel.SetActive(false);
        VictoryPopup.SetActive(false);
        CreditsPanel.SetActive(true);
    }

    public void OnShowProfile()
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageInput() { InputType = InControl.InputControlType.Options });
    }

    public void OnContinueBtn()
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageInput() { InputType = InControl.InputControlType.Action1 });
    }
}
