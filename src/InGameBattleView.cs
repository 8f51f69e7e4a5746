/*
 * Drives the local player's battle screen: it swaps between the player's grid and the enemy grid
 * as turns change, collects targets, and sends target, fire, end-turn and ability messages through
 * PlayLinkManager. Targets come from two sources that share the fire button. Cell toggles gathered
 * in activeCells are used by Classic mode and by toggle-targeting actions. Path overlays gathered
 * in targets are used by the other ClashAtSea actions. Global events registered in Start feed turn
 * changes, sunk ships, selected actions, mandatory targets and toasts into the view, and OnDestroy
 * removes them. Many checks compare PlayerId + 1 with the PlayerTurn value, so player id 0 acts on
 * turn value 1.
 */
using GarraRel.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class InGameBattleView : MonoBehaviour
{
    [SerializeField]
    PlayerInGameView m_Player1View;
    [SerializeField]
    PlayerInGameView m_Player2View;
    [SerializeField]
    GameObject m_Player1ShipPanel;
    [SerializeField]
    GameObject m_Player2ShipPanel;

    [SerializeField]
    InGameGridView m_PlayerGrid;
    [SerializeField]
    InGameGridView m_EnemyGrid;

    [SerializeField]
    Slider m_EndTurnSlider;
    [SerializeField]
    TargetPanel m_PanelTarget;
    [SerializeField]
    TextMeshProUGUI m_ActionDescriptionText;
    [SerializeField]
    Animator m_FirePanelAnimator;
    [SerializeField]
    Button m_FireButton;
    [SerializeField]
    EndTurnTransitionPanel endTurnTransitionPanel;
    [SerializeField]
    Animator EndTurnSliderGlowPanel;
    [SerializeField]
    GameObject NbTurnLeftPanel;

    /// <summary>
    /// Set by the must-end-turn event and cleared when the end-turn slider is dragged to
    /// completion; it tracks whether the slider glow is on.
    /// </summary>
    bool mustEndTurn = false;
    /// <summary>
    /// When true, every cell toggle change is sent with Fire set, so a shot goes out without
    /// pressing the fire button.
    /// </summary>
    bool autoFire = false;

    [SerializeField]
    private Toggle autoFireToggle;

    /// <summary>
    /// The ability chosen by the player, or null when none is selected; most targeting and
    /// fire-button logic reads its Action.
    /// </summary>
    ShipActionToggle currentAction;
    ShipAction classicAction;

    bool initialized = false;
    bool classicHasFiredThisTurn = false;

    /// <summary>
    /// Holds the toggled grid cells. MaxToggleCount is the number of cells a shot needs: it is 1 in
    /// Classic, and for toggle actions it comes from the action's NbTargeting.
    /// </summary>
    private MultipleToggleGroup activeCells = new MultipleToggleGroup();

    /// <summary>
    /// Path overlays placed for non-toggle actions; their X, Y and Direction are what
    /// SendPathToPlayLink transmits.
    /// </summary>
    private List<TargetOverlayBase> targets = new List<TargetOverlayBase>();
    /// <summary>
    /// Enemy grid cells currently marked mandatory, kept so their markers can be removed before new
    /// ones are set.
    /// </summary>
    private List<ClashAtSeaGridCellView> mandatoryTargets = new List<ClashAtSeaGridCellView>();

    private ToggleGroup abilitiesToggleGroup;
    private ENetworkGameState network;


    #region Getter/Setter

    public InGameGridView PlayerGrid
    {
        get { return m_PlayerGrid; }
    }

    public InGameGridView EnemyGrid
    {
        get { return m_EnemyGrid; }
    }

    public ShipActionToggle CurrentAction { get => currentAction; }
    public bool Initialized { get => initialized; }

    public bool ClassicHasFiredThisTurn { get => classicHasFiredThisTurn; }

    /// <summary>
    /// Depends on abilitiesToggleGroup, which Awake assigns, so it must not be read before Awake.
    /// </summary>
    public bool AnyAbilitiesToggleOn { get => abilitiesToggleGroup.AnyTogglesOn(); }

    public MultipleToggleGroup ActiveCells { get => activeCells; }
    public bool areMandatoryTargets { get => mandatoryTargets.Count > 0; }

    #endregion

    void Awake()
    {
        gameObject.SetActive(false);
        // The fire handler sends the final message with Fire true before clearing targets. In
        // ClashAtSea it also reads currentAction.Action, so it expects an action to be selected
        // whenever the button can be pressed.
        m_FireButton.onClick.AddListener(() =>
        {
            if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea)
            {
                if(currentAction.Action.TargetingType == ETargetingType.Toggle)
                {
                    SendTargetStateToPlayLink(true);
                }
                else
                {
                    // RemoveAllTargets on the next line then destroys the overlays and sends a
                    // second, empty path with Fire false.
                    SendPathToPlayLink(true);
                }
                RemoveAllTargets();
                currentAction = null;
            }
            else
            {
                SendTargetStateToPlayLink(true);
                // Marks that the single Classic shot of the turn was taken;
                // OnTurnBeginAnimationEnd clears it on the local player's next turn.
                classicHasFiredThisTurn = true;
                RemoveAllTargets();
            }
            abilitiesToggleGroup.SetAllTogglesOff();
            // The sound is picked from the fleet of the local player when PlayerId matches
            // LocalPlayer.Id, otherwise from OtherPlayer's fleet.
            EFleetType fleetType;
            if(MonoSingleton<GameManager>.Instance.PlayerId == MonoSingleton<GameManager>.Instance.LocalPlayer.Id)
            {
                fleetType = MonoSingleton<GameManager>.Instance.LocalPlayer.FleetData.FleetType;
            }
            else
            {
                fleetType = MonoSingleton<GameManager>.Instance.OtherPlayer.FleetData.FleetType;
            }
            MonoSingleton<SoundManager>.Instance.PlayRandom(GameManager.fireBtnSoundDict[fleetType]);
        });

        // Picks the ability toggle group by the local player's index among the child ToggleGroups,
        // so the hierarchy must hold at least PlayerId + 1 groups, in player order. The view is
        // already hidden here, so inactive groups are included.
        abilitiesToggleGroup = GetComponentsInChildren<ToggleGroup>(true)[MonoSingleton<GameManager>.Instance.PlayerId];
        // Swaps the serialized views and ship panels so that m_Player1View and m_Player1ShipPanel
        // always show the local player's side. Code below treats m_Player1View as "own" and
        // m_Player2View as "enemy".
        if (MonoSingleton<GameManager>.Instance.PlayerId == 1)
        {
            PlayerInGameView temp = m_Player1View;
            m_Player1View = m_Player2View;
            m_Player2View = temp;
            GameObject tempGO = m_Player1ShipPanel;
            m_Player1ShipPanel = m_Player2ShipPanel;
            m_Player2ShipPanel = tempGO;
        }

        // DisableFireButton only acts on the local player's turn, so this only takes effect if
        // that turn is already current.
        DisableFireButton();
    }

    /// <summary>
    /// Fires when the ClashAtSea end-turn slider is dragged fully. It turns off the glow, unselects
    /// the current action, then sends EndTurn using the ship-position payload with fixed fields.
    /// </summary>
    private void InGameBattleView_OnDraggedToCompletion(SmartSlider obj)
    {
        if (mustEndTurn)
        {
            mustEndTurn = false;
            EndTurnSliderGlowPanel.SetBool("Glowing", false);
        }

        if (currentAction)
        {
            currentAction.UnselectAction();
        }

        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.EndTurn, new PlayLinkMessageShipPosition { PlayerId = MonoSingleton<GameManager>.Instance.PlayerId, Type = EShipType.EndTurn, Direction = EDirection.LEFT, X = 0, Y = 0 });
        MonoSingleton<SoundManager>.Instance.Play("Battle_Cube_Sfx_ViewToggle");
    }

    void Start()
    {
        // Stored so OnDestroy can still tell whether the battle was a hosted or remote game.
        network = MonoSingleton<GameManager>.Instance.Battle.NetworkState;

        MonoSingleton<EventManager>.Instance.AddListener(EGlobalEvent.OnBattleStart, OnBattleStartReceived);
        MonoSingleton<EventManager>.Instance.AddListener<PlayLinkMessageShipSunk>(EGlobalEvent.OnShipSunk, OnShipSunk);
        MonoSingleton<EventManager>.Instance.AddListener<ShipActionToggle>(EGlobalEvent.OnShipActionChanged, OnShipActionChanged);
        MonoSingleton<EventManager>.Instance.AddListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBegin);
        MonoSingleton<EventManager>.Instance.AddListener<Vector2, bool>(EGlobalEvent.OnCellToggleChange, OnCellToggleChange);
        MonoSingleton<EventManager>.Instance.AddListener<List<TargetOverlayBase>>(EGlobalEvent.OnTargetOverlayPlaced, OnTargetOverlayPlaced);
        MonoSingleton<EventManager>.Instance.AddListener<TargetOverlayBase, bool>(EGlobalEvent.OnTargetOverlayChange, OnTargetOverlayChange);
        MonoSingleton<EventManager>.Instance.AddListener<PlayLinkMessageMandatoryTargets>(EGlobalEvent.OnMandatoryTargets, OnMandatoryTargetsReceived);
        MonoSingleton<EventManager>.Instance.AddListener(EGlobalEvent.OnMustEndTurn, OnMustEndTurnReceived);
        MonoSingleton<EventManager>.Instance.AddListener<PlayLinkMessageOnToast>(EGlobalEvent.OnToastReceived, OnToastMessageReceived);
        MonoSingleton<EventManager>.Instance.AddListener<bool>(EGlobalEvent.OnTurnRandomizationStatusChange, OnTurnRandomizationMessageReceived);
        MonoSingleton<EventManager>.Instance.AddListener<bool>(EGlobalEvent.OnEndTurnStatus, OnEndTurnStatusReceived);

        // Runs the turn-start logic once for whoever is playing now, because the OnTurnBegin event
        // for the current turn may already have been sent before this listener was added.
        OnTurnBegin(MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value);

        if (MonoSingleton<GameManager>.Instance.Battle.BattleType != EBattle.Campaign)
        {
            if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
            {
                // Classic mode lets the player auto-fire, hides the end-turn slider, and limits
                // the selection to one cell per shot.
                autoFireToggle.onValueChanged.AddListener(OnAutoFireValueChanged);
                m_EndTurnSlider.transform.parent.gameObject.SetActive(false);
                activeCells.MaxToggleCount = 1;
                classicAction = MonoSingleton<GameManager>.Instance.CommanderActions[(int)EGameSubMode.Classic];
            }
            else
            {
                autoFireToggle.transform.parent.gameObject.SetActive(false);
            }
            // InitEndTurnSlider runs in every branch because it also connects activeCells to the
            // OnCellToggleChange event.
            InitEndTurnSlider();
        }
        else
        {
            autoFireToggle.transform.parent.gameObject.SetActive(false);
            InitEndTurnSlider();
        }
    }

    void Update()
    {
        // In ClashAtSea, turning off every ability toggle drops the selected action and its cell
        // selection.
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea && currentAction != null && !abilitiesToggleGroup.AnyTogglesOn())
        {
            currentAction = null;
            activeCells.ResetAllToggles();
        }

        if (currentAction != null && currentAction.Available && currentAction.EnoughRessources && !currentAction.Disabled)
        {
            if (currentAction.Action.TargetingType == ETargetingType.Toggle)
            {
                // This only enables the button once enough cells are toggled. Disabling is left to
                // OnCellToggleChange and the other handlers.
                if (ActiveCells.Count == ActiveCells.MaxToggleCount)
                {
                    m_FireButton.interactable = !MonoSingleton<GameManager>.Instance.BattleAnimationPlaying;
                }
            }
            else
            {
                VerifyTargetOverlayValidity();
            }
        }

        if (currentAction != null)
        {
            // Rebuilds the description text every frame so the availability and resource messages
            // track the action's current state.
            CheckCurrentActionAvailability();
        }
    }

    void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.RemoveListener(EGlobalEvent.OnBattleStart, OnBattleStartReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener<PlayLinkMessageShipSunk>(EGlobalEvent.OnShipSunk, OnShipSunk);
        MonoSingleton<EventManager>.Instance.RemoveListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBegin);
        MonoSingleton<EventManager>.Instance.RemoveListener<Vector2, bool>(EGlobalEvent.OnCellToggleChange, OnCellToggleChange);
        MonoSingleton<EventManager>.Instance.RemoveListener<List<TargetOverlayBase>>(EGlobalEvent.OnTargetOverlayPlaced, OnTargetOverlayPlaced);
        MonoSingleton<EventManager>.Instance.RemoveListener<TargetOverlayBase, bool>(EGlobalEvent.OnTargetOverlayChange, OnTargetOverlayChange);
        MonoSingleton<EventManager>.Instance.RemoveListener<ShipActionToggle>(EGlobalEvent.OnShipActionChanged, OnShipActionChanged);
        MonoSingleton<EventManager>.Instance.RemoveListener<PlayLinkMessageMandatoryTargets>(EGlobalEvent.OnMandatoryTargets, OnMandatoryTargetsReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener(EGlobalEvent.OnMustEndTurn, OnMustEndTurnReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener<PlayLinkMessageOnToast>(EGlobalEvent.OnToastReceived, OnToastMessageReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener<bool>(EGlobalEvent.OnTurnRandomizationStatusChange, OnTurnRandomizationMessageReceived);
        MonoSingleton<EventManager>.Instance.RemoveListener<bool>(EGlobalEvent.OnEndTurnStatus, OnEndTurnStatusReceived);

        // GetComponent is called twice; the first call only checks that the component exists.
        if (ScreenManager.Instance.GetComponent<AspectRatioForcer>())
        {
            ScreenManager.Instance.GetComponent<AspectRatioForcer>().RevertAspectRatio();
        }

        // Passes true only for Host and Remote games, using the network state captured in Start.
        MonoSingleton<GameManager>.Instance.OnBattleEnd(network == ENetworkGameState.Host || network == ENetworkGameState.Remote);

        MonoSingleton<GameManager>.Instance.CurrentCampaignConfirmPopupLocKey = string.Empty;
        foreach (Player player in MonoSingleton<GameManager>.Instance.Players)
        {
            // Fresh ObservableProperty instances replace the players' confirmation flags, so the
            // next battle starts unconfirmed.
            player.HasConfirmedFleet = new ObservableProperty<bool>();
            player.HasConfirmedShips = new ObservableProperty<bool>();
        }
    }

    public void Initialize()
    {
        // Because of the swap in Awake, index 0 always goes to the local player's view here.
        m_Player1View.Initialize(0);
        m_Player2View.Initialize(1);
        initialized = true;
    }

    public IEnumerator DisplayPlayerGrid()
    {
        Debug.Log("Entered DisplayPlayerGrid()");
        // Both grids must report GridReady before either is shown or hidden. This coroutine and
        // DisplayEnemyGrid can therefore be started before the grids finish building.
        yield return new WaitUntil(() => m_EnemyGrid.GridReady && m_PlayerGrid.GridReady);
        m_EnemyGrid.gameObject.SetActive(false);
        m_PlayerGrid.gameObject.SetActive(true);
    }

    IEnumerator DisplayEnemyGrid()
    {
        Debug.Log("Entered DisplayEnemyGrid()");
        yield return new WaitUntil(() => m_EnemyGrid.GridReady && m_PlayerGrid.GridReady);
        m_PlayerGrid.gameObject.SetActive(false);
        m_EnemyGrid.gameObject.SetActive(true);
        // Shows the ships on the enemy grid once it is visible, which happens when the local
        // player's turn starts.
        m_EnemyGrid.SetShipsVisibility(true);
    }

    /// <summary>
    /// Shows the target panel in place of the opponent's ship panel, or the reverse, and refreshes
    /// the fire controls for the current turn.
    /// </summary>
    public void SetTargetPanel(bool visible)
    {
        if(!MonoSingleton<GameManager>.Instance.IsTutorial)
        {
            // Outside the tutorial, the slider can only be used on the local turn. In the
            // tutorial, OnEndTurnStatusReceived controls it.
            m_EndTurnSlider.interactable = (MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value;
        }

        m_Player2ShipPanel.SetActive(!visible);
        m_PanelTarget.gameObject.SetActive(visible);

        if((MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
        {
            // The button is enabled when a usable action is selected and its cell count is reached
            // with no battle animation playing. Classic mode only needs the count, because it has
            // no selected action.
            if(currentAction != null && !currentAction.Disabled && (activeCells.MaxToggleCount == activeCells.Count && !MonoSingleton<GameManager>.Instance.BattleAnimationPlaying))
            {
                EnableFireButton();
            }
            else if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic && activeCells.MaxToggleCount == activeCells.Count)
            {
                EnableFireButton();
            }
            else
            {
                DisableFireButton();
            }
        }
        // The fire button's container is hidden completely during the opponent's turn.
        m_FireButton.transform.parent.gameObject.SetActive((MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value);

        if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
        {
            m_ActionDescriptionText.SetText(LocalizationManager.GetTranslation("GameScreen_All_Fleet_RedCommon"));
        }
    }

    public void OnShipSunk(PlayLinkMessageShipSunk message)
    {
        for (int i = 0; i < message.Count; i++)
        {
            // Picks the grid by comparing message.PlayerId with the local id, and the comparison
            // is reversed when the game is Remote. For example, with local id 0 and no Remote
            // state, PlayerId 0 sinks the ship on the enemy grid and PlayerId 1 sinks it on the
            // local grid.
            if((message.PlayerId == MonoSingleton<GameManager>.Instance.PlayerId && MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote) ||
                (message.PlayerId != MonoSingleton<GameManager>.Instance.PlayerId && MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value == ENetworkGameState.Remote))
            {
                StartCoroutine(EnemyGrid.SinkShip(message.Ships[i]));
                m_Player2View.ShipSunk(message.Ships[i]);
            }
            else
            {
                StartCoroutine(m_PlayerGrid.SinkShip(message.Ships[i]));
                m_Player1View.ShipSunk(message.Ships[i]);
                // If the local ship that owns the selected ability sinks, a commander-action
                // selection is forced through an async event.
                if(currentAction != null && message.Ships[i] == currentAction.Type)
                {
                    MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnForceSelectCommanderRedAction);
                }
            }
        }
    }

    void OnBattleStartReceived()
    {
    }

    /// <summary>
    /// Targets are removed while currentAction is still set, and SetTargetPanel(false) runs last so
    /// it sees the cleared state.
    /// </summary>
    public void DisableCurrentAction()
    {
        RemoveAllTargets();
        currentAction = null;
        DisableFireButton();
        SetTargetPanel(false);
    }

    void OnShipActionChanged(ShipActionToggle action)
    {
        // Old targets are cleared before the action is replaced, so overlays or toggles from the
        // previous ability are not kept.
        RemoveAllTargets();
        currentAction = action;
        CheckCurrentActionAvailability();

        if (action.Action.TargetingType == ETargetingType.Toggle)
        {
            // Only toggle actions set the cell limit. Path actions leave MaxToggleCount at its
            // previous value and count overlays instead.
            activeCells.MaxToggleCount = action.Action.NbTargeting;
        }
        SetTargetPanel(true);
    }

    /// <summary>
    /// Requires a selected action. The text is reset to the action's description and then gets one
    /// bold warning at most, because Available is checked before EnoughRessources. The warning is
    /// only added on the local turn.
    /// </summary>
    void CheckCurrentActionAvailability()
    {
        m_ActionDescriptionText.text = LocalizationManager.GetTranslation(CurrentAction.Action.Description);

        if ((MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
        {
            if (!currentAction.Available)
            {
                m_ActionDescriptionText.text += "\n<b>" + LocalizationManager.GetTermTranslation("GameScreen_Message_InvalidAction") + "</b>";
            }
            else if (!currentAction.EnoughRessources)
            {
                m_ActionDescriptionText.text += "\n<b>" + LocalizationManager.GetTermTranslation("GameScreen_Message_NoResources") + "</b>";
            }
        }
    }

    void OnTurnBegin(EPlayerTurn player)
    {
        if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic && (int)player == (MonoSingleton<GameManager>.Instance.PlayerId + 1))
        {
            // At the start of each local Classic turn, sends a UseAbility message with Fire false
            // and no cells.
            MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.UseAbility, new PlayLinkMessageTarget { PlayerId = MonoSingleton<GameManager>.Instance.PlayerId, Fire = false, Count = 0 });
        }

        if(!MonoSingleton<GameManager>.Instance.RandomizingTurn)
        {
            // The turn transition plays only when turns are not being randomized. During
            // randomization the doors are opened by OnTurnRandomizationMessageReceived.
            StartCoroutine(WaitForTurnState(player, true));
        }
        else
        {
            StartCoroutine(WaitForTurnState(player, false));
        }
    }

    IEnumerator WaitForTurnState(EPlayerTurn player, bool needTransition)
    {
        RemoveAllTargets();
        // Offline, the turn's UI waits while the state is MissedAttack. Networked games, whose
        // state is not None, pass at once.
        yield return new WaitUntil(() => MonoSingleton<GameManager>.Instance.Battle.TurnState.Value != ETurnState.MissedAttack  || MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.None);
        if(needTransition)
        {
            endTurnTransitionPanel.PlayTransition();
        }
        // The turn UI, meaning the grid switch and panel state, is applied only when the
        // transition panel raises onTransitionEnd.
        endTurnTransitionPanel.onTransitionEnd += () => { OnTurnBeginAnimationEnd(player); };
    }

    void OnTurnBeginAnimationEnd(EPlayerTurn player)
    {
        Debug.Log($"Entered OnTurnBeginAnimationEnd() current player turn id {player.ToString()} Current turn state {MonoSingleton<GameManager>.Instance.Battle.TurnState.Value.ToString()}");
        // Applies only when the turn state is ReadyToFire, GameInitializing or CampaignBattle, or
        // the game is networked. In any other state the turn UI is left as it was.
        if (MonoSingleton<GameManager>.Instance.Battle.TurnState.Value == ETurnState.ReadyToFire || MonoSingleton<GameManager>.Instance.Battle.TurnState.Value == ETurnState.GameInitializing || MonoSingleton<GameManager>.Instance.Battle.TurnState.Value == ETurnState.CampaignBattle || MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.None)
        {
            if ((int)player == (MonoSingleton<GameManager>.Instance.PlayerId + 1))
            {
                // The end-turn slider appears only on the local turn in ClashAtSea. Classic never
                // shows it.
                m_EndTurnSlider.transform.parent.gameObject.SetActive(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea);
                if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
                {
                    classicHasFiredThisTurn = false;
                }
                StartCoroutine(DisplayEnemyGrid());
                Handheld.Vibrate();
                SetTargetPanel(true);
            }
            else
            {
                m_EndTurnSlider.transform.parent.gameObject.SetActive(false);
                StartCoroutine(DisplayPlayerGrid());
                if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea)
                {
                    // On the opponent's ClashAtSea turn, any selected ability is cleared so it
                    // does not carry over into the next local turn.
                    abilitiesToggleGroup.SetAllTogglesOff();
                    currentAction = null;
                    StartCoroutine(DisplayPlayerGrid());
                }
                SetTargetPanel(false);
            }
        }
    }

    void SendTargetStateToPlayLink(bool aFire = false)
    {
        PlayLinkMessageTarget message = new PlayLinkMessageTarget();
        // Remote games always report player 0; otherwise the local player id is used.
        message.PlayerId = MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote ? MonoSingleton<GameManager>.Instance.PlayerId : 0;
        message.Count = activeCells.Count;
        message.Fire = aFire;

        for (int i = 0; i < activeCells.Count; i++)
        {
            // Each toggle's X and Y are read from the ClashAtSeaGridCellView above it, and the
            // direction is always RIGHT for cell targets.
            message.Cells.Add(new PlayLinkMessageTargetcell()
            {
                X = activeCells.Toggles[i].GetComponentInParent<ClashAtSeaGridCellView>().X,
                Y = activeCells.Toggles[i].GetComponentInParent<ClashAtSeaGridCellView>().Y,
                Direction = EDirection.RIGHT
            });
        }

        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.Target, message);
    }

    /// <summary>
    /// Sends the placed overlays as a Target message. With no overlays it sends Count 0 and no
    /// cells, which is how RemoveAllTargets clears the path.
    /// </summary>
    void SendPathToPlayLink(bool aFire = false)
    {
        PlayLinkMessageTarget message = new PlayLinkMessageTarget();
        message.PlayerId = MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote ? MonoSingleton<GameManager>.Instance.PlayerId : 0;
        message.Count = targets.Count;
        message.Fire = aFire;
        if (targets.Count > 0)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                message.Cells.Add(new PlayLinkMessageTargetcell()
                {
                    X = targets[i].X,
                    Y = targets[i].Y,
                    Direction = targets[i].Direction
                });
            }
        }

        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.Target, message);
    }

    /// <summary>
    /// Any mandatory markers are cleared first. When path overlays exist, they are destroyed and an
    /// empty path with Fire false is sent, so the console drops its copy. Cell toggles are
    /// reset only when there were no overlays.
    /// </summary>
    void RemoveAllTargets()
    {
        if (mandatoryTargets.Count > 0)
        {
            ClearMandatoryTargets();
        }

        if (targets.Count > 0)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                Destroy(targets[i].gameObject);
            }
            targets.Clear();
            SendPathToPlayLink();
        }
        else
        {
            activeCells.ResetAllToggles();
        }
    }

    /// <summary>
    /// Receives the async OnCellToggleChange events raised from activeCells in InitEndTurnSlider.
    /// Each change sends a Target message: a preview with Fire false, or a shot when auto-fire is
    /// on.
    /// </summary>
    void OnCellToggleChange(Vector2 pos, bool status)
    {
        // Path-targeting actions in ClashAtSea ignore cell toggles completely.
        if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea && currentAction != null && currentAction.Action.TargetingType != ETargetingType.Toggle)
        {
            return;
        }

        if (!autoFire)
        {
            // The button is enabled only once the selection reaches exactly MaxToggleCount and no
            // battle animation is playing. For example, with a limit of 3 and 2 cells toggled it
            // stays disabled.
            if (ActiveCells.Count == ActiveCells.MaxToggleCount && !MonoSingleton<GameManager>.Instance.BattleAnimationPlaying)
            {
                EnableFireButton();
            }
            else
            {
                DisableFireButton();
            }
            SendTargetStateToPlayLink();
        }
        else
        {
            SendTargetStateToPlayLink(true);
        }
    }

    /// <summary>
    /// Id 0 is the local player's view after the swap in Awake, and any other id gives the
    /// opponent's view.
    /// </summary>
    public PlayerInGameView GetPlayerViewById(int aId) => (aId == 0 ? m_Player1View : m_Player2View);

    /// <summary>
    /// Returns true after clearing the selection when one cell may be replaced by another. In
    /// ClashAtSea this holds only for single-target actions with exactly one toggled cell; in
    /// Classic it always holds.
    /// </summary>
    public bool MoveSingleTargetAbilityToggle()
    {
        if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea)
        {
            if (currentAction.Action.NbTargeting == 1 && activeCells.Count == 1)
            {
                activeCells.ResetAllToggles();
                return true;
            }
            return false;
        }
        else
        {
            activeCells.ResetAllToggles();
            return true;
        }
    }

    void OnTargetOverlayPlaced(List<TargetOverlayBase> aTargets)
    {
        // The button is enabled first, and any invalid overlay in this batch turns it off again.
        // Unlike VerifyTargetOverlayValidity, the overlay count is not checked here.
        if(!MonoSingleton<GameManager>.Instance.BattleAnimationPlaying)
        {
            EnableFireButton();
        }

        for (int i = 0; i < aTargets.Count; i++)
        {
            targets.Add(aTargets[i]);
            if (aTargets[i].Invalid)
            {
                DisableFireButton();
            }
        }

        SendPathToPlayLink();
    }

    void OnTargetOverlayChange(TargetOverlayBase target, bool aRemove = false)
    {
        if (!aRemove)
        {
            // The Contains check stops an overlay from being listed twice when it raises several
            // change events.
            if (!targets.Contains(target))
            {
                targets.Add(target);
            }
            SendPathToPlayLink();
        }
        else
        {
            // Removing an overlay sends nothing to the console. Only additions resend the path.
            if (targets.Contains(target))
            {
                targets.Remove(target);
            }
        }

        VerifyTargetOverlayValidity();
    }

    /// <summary>
    /// Requires a selected action. The fire button is enabled only when the overlay count equals
    /// NbTargeting, no animation plays and no overlay is invalid. For example, NbTargeting 2 with
    /// two valid overlays enables it, while one overlay or one invalid overlay disables it.
    /// </summary>
    void VerifyTargetOverlayValidity()
    {
        if (targets.Count == currentAction.Action.NbTargeting && !MonoSingleton<GameManager>.Instance.BattleAnimationPlaying)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].Invalid)
                {
                    DisableFireButton();
                    return;
                }
            }
            EnableFireButton();
        }
        else
        {
            DisableFireButton();
        }
    }

    public void ForceMoveTargetOverlay(Vector2 pos)
    {
        // Only moves the overlay when exactly one is placed; with none or several, the call does
        // nothing.
        if(targets.Count == 1)
        {
            targets[0].ForceMoveTarget(pos);
        }
    }

    void InitEndTurnSlider()
    {
        if(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea)
        {
            // The slider's completion handler is only needed in ClashAtSea, because Classic hides
            // the slider in Start.
            m_EndTurnSlider.GetComponentInChildren<SmartSlider>().OnDraggedToCompletion += InGameBattleView_OnDraggedToCompletion;
        }

        // Connects activeCells to the global event: every toggle change is redispatched
        // asynchronously as OnCellToggleChange, which leads to OnCellToggleChange in this view.
        activeCells.onToggleChange += (Vector2 pos, bool status) =>
        {
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnCellToggleChange, pos, status);
        };
    }

    /// <summary>
    /// Removes the marker from each stored cell before emptying the list, so no marked cell is left
    /// untracked.
    /// </summary>
    public void ClearMandatoryTargets()
    {
        for (int i = 0; i < mandatoryTargets.Count; i++)
        {
            mandatoryTargets[i].RemoveMandatory();
        }
        mandatoryTargets.Clear();
    }

    void OnMandatoryTargetsReceived(PlayLinkMessageMandatoryTargets message)
    {
        // Old markers are always cleared first. A disabled current action then gets no new ones.
        ClearMandatoryTargets();
        if (currentAction != null && currentAction.Disabled)
        {
            return;
        }

        for (int i = 0; i < message.Targets.Count; i++)
        {
            // The enemy cell is looked up with the message's Y as the first vector component and X
            // as the second. Because the list was just cleared, mandatoryTargets[i] is the cell
            // added in this pass.
            mandatoryTargets.Add(m_EnemyGrid.GetCell(new Vector2(message.Targets[i].Y, message.Targets[i].X)).GetComponent<ClashAtSeaGridCellView>());
            mandatoryTargets[i].SetMandatory();
        }
    }

    void OnMustEndTurnReceived()
    {
        // The glow stays on until the slider is dragged to completion.
        EndTurnSliderGlowPanel.SetBool("Glowing", true);
        mustEndTurn = true;
    }

    void OnAutoFireValueChanged(bool aAutoFire)
    {
        // Changing auto-fire drops the current selection and disables the button, so a half-built
        // selection is never fired under the new mode.
        m_PanelTarget.SetToggleState(aAutoFire);
        autoFire = aAutoFire;
        DisableFireButton();
        RemoveAllTargets();
    }

    /// <summary>
    /// Does nothing outside the local turn. The Disabled trigger is only set while both the target
    /// panel and the animator object are active.
    /// </summary>
    void DisableFireButton()
    {
        if((MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
        { 
            m_FireButton.interactable = false;
            if (m_PanelTarget.gameObject.activeSelf && m_FirePanelAnimator.gameObject.activeSelf)
            {
                m_FirePanelAnimator.SetTrigger("Disabled");
            }
        }
    }

    /// <summary>
    /// Like DisableFireButton, it only acts on the local turn and only animates when the panel and
    /// the animator are active.
    /// </summary>
    void EnableFireButton()
    {
        if ((MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
        {
            m_FireButton.interactable = true;
            if (m_PanelTarget.gameObject.activeSelf && m_FirePanelAnimator.gameObject.activeSelf)
            {
                m_FirePanelAnimator.SetTrigger("Normal");
            }
        }
    }

    void OnToastMessageReceived(PlayLinkMessageOnToast message)
    {
        switch(message.Type)
        {
            // No-resource toasts are ignored here because CheckCurrentActionAvailability already
            // shows that message.
            case ToastType.NoRessource:
                return;
            case ToastType.InvalidAction:
                m_ActionDescriptionText.text += "\n" + LocalizationManager.GetTermTranslation("GameScreen_Message_InvalidAction");
                break;
            case ToastType.NbTurnLeft:
                NbTurnLeftPanel.SetActive(true);
                // Shows the translated "turns remaining" label followed by message.Value, for
                // example "label: 3".
                NbTurnLeftPanel.GetComponentInChildren<TextMeshProUGUI>().text = $"{LocalizationManager.GetTermTranslation("GameScreen_TurnsRemaining")}: {message.Value.ToString()}";
                break;
        }
    }

    void OnTurnRandomizationMessageReceived(bool randomizing)
    {
        // When randomization ends, the doors are opened. This is the only place this view calls
        // OpenDoors.
        if(!randomizing)
        {
            endTurnTransitionPanel.OpenDoors();
        }
    }

    void OnEndTurnStatusReceived(bool canEndTurn)
    {
        // Only campaign tutorials let the console control the slider, and only on the local turn.
        if(MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign && MonoSingleton<GameManager>.Instance.IsTutorial)
        {
            if ((MonoSingleton<GameManager>.Instance.PlayerId + 1) == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
            {
                m_EndTurnSlider.interactable = canEndTurn;
            }
            else
            {
                m_EndTurnSlider.interactable = false;
            }
        }
    }

    /// <summary>
    /// Only the first two overlays are compared. It returns true for a path action when they share
    /// X, Y and Direction, and false for fewer than two overlays or for toggle actions.
    /// </summary>
    public bool AllPathsOverlap()
    {
        if(currentAction.Action.TargetingType == ETargetingType.Path && targets.Count > 1)
        {
            if(targets[0].X == targets[1].X && targets[0].Y == targets[1].Y && targets[0].Direction == targets[1].Direction)
            {
                return true;
            }
        }
        return false;
    }
}
