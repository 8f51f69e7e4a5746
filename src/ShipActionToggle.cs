/*
 * Drives one colored action button on a ship's action panel, and does work only when the game mode
 * is ClashAtSea or the battle type is Campaign. Awake wires the Toggle. Start fills the battle and
 * player views, picks the ShipAction matching the serialized color and subscribes to turn-begin,
 * fleet-change and force-select events. The enabled or disabled look is recomputed every frame and
 * at each turn from the player turn, availability and resources. Selecting the toggle dispatches
 * selection events, sends a link message and spawns target overlays on the enemy grid, and
 * deselecting restores the look and may clear the ongoing action.
 */
using System.Linq;
using TMPro;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShipActionToggle : MonoBehaviour
{
    /// <summary>
    /// Found among the parents in Awake; supplies the ship type and the player view.
    /// </summary>
    private ShipActionPanel panel;

    /// <summary>
    /// Chosen by SetActionByFleet and replaced whenever the fleet information changes.
    /// </summary>
    private ShipAction action;
    /// <summary>
    /// Looked up from the action's targeting type, so it changes together with the action.
    /// </summary>
    private TargetOverlayBase targetOverlayPrefab;

    /// <summary>
    /// Picks which action of the ship this button stands for: SetActionByFleet takes the first
    /// action with this color. EnoughRessources checks White against white resources and any other
    /// color against red resources.
    /// </summary>
    [SerializeField]
    private EActionColorType actionType;

    [SerializeField]
    private TextMeshProUGUI m_CostText;

    [SerializeField]
    private Image img_Btn;

    private Toggle toggle;

    private InGameBattleView battleView;
    private PlayerInGameView playerView;

    /// <summary>
    /// Last selection state handled, so OnValueChanged ignores a repeated notification with the
    /// same value.
    /// </summary>
    private bool previousValue;
    private int currentAnimatorState;

    /// <summary>
    /// Set only by EnableToggle and DisableToggle; when true, selecting cancels the current battle
    /// action instead of placing overlays.
    /// </summary>
    private bool disabled = false;
    /// <summary>
    /// Outside switch set through SetToggleAvailability; while false, Update keeps the toggle
    /// disabled every frame.
    /// </summary>
    private bool available = true;

    private Animator animator;

    public ShipAction Action
    {
        get { return action; }
    }

    public bool Disabled
    {
        get { return disabled; }
    }

    public bool Available
    {
        get { return available; }
    }

    public EShipType Type
    {
        get { return panel.Type; }
    }

    public bool EnoughRessources
    {
        get
        {
            // False until Start has filled both views. Example: with a cost of 3 and 2 white
            // resources, a White button reports false.
            if (playerView == null || battleView == null)
                return false;

            if (actionType == EActionColorType.White)
            {
                return playerView.WhiteRessources >= action.Cost;
            }
            else
            {
                return playerView.RedRessources >= action.Cost;
            }
        }
    }

    private void Awake()
    {
        // In other modes nothing is wired, the toggle stays null, and every lifecycle method
        // repeats this same check.
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign)
        {
            animator = GetComponent<Animator>();

            panel = GetComponentInParent<ShipActionPanel>();
            toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnValueChanged);
        }
    }

    private void Start()
    {
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign)
        {
            MonoSingleton<EventManager>.Instance.AddListener(EGlobalEvent.OnForceSelectCommanderRedAction, ForceSelectCommanderRedAction);
            // The views must be set before SetActionByFleet and ToggleStateTurnCheck, which read
            // them.
            battleView = MonoSingleton<ScreenManager>.Instance.GetScreen<InGameScreen>(EScreen.InGame).Battle;
            playerView = panel.PlayerView;
            SetActionByFleet();

            playerView.Player.Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;

            MonoSingleton<EventManager>.Instance.AddListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBeginReceived);

            // The other player's button stops receiving pointer hits, so it can't be clicked
            // locally.
            if (!panel.PlayerView.IsLocalPlayer)
            {
                img_Btn.raycastTarget = false;
                m_CostText.raycastTarget = false;
            }

            if (available)
                ToggleStateTurnCheck();
            else
                DisableToggle();
        }
    }

    private void Fleet_OnFleetInformationChanged(Fleet obj)
    {
        SetActionByFleet();
    }

    private void OnEnable()
    {
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign)
        {
            // playerView is null until Start has run, so the first enable before Start skips the
            // refresh.
            if (playerView != null)
            {
                if (available)
                    ToggleStateTurnCheck();
                else
                    DisableToggle();
            }
        }
    }

    private void OnDestroy()
    {
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign)
        {
            MonoSingleton<EventManager>.Instance.RemoveListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBeginReceived);
            MonoSingleton<EventManager>.Instance.RemoveListener(EGlobalEvent.OnForceSelectCommanderRedAction, ForceSelectCommanderRedAction);

            if (playerView != null)
            {
                playerView.Player.Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
            }
        }
    }

    private void Update()
    {
        if (available)
        {
            if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign)
            {
                ToggleStateTurnCheck();
            }
        }
        else
            DisableToggle();

        // While selected, a mouse press scans the touches. A touch over UI keeps the selection and
        // returns, except when it isn't the local player's turn and the same touch hits a collider
        // tagged Grid; then the loop breaks and the selection is cleared. With no touches the loop
        // doesn't run and the press unselects.
        if (toggle && toggle.isOn && Input.GetMouseButtonDown(0))
        {
            for (int i = 0; i < Input.touches.Count(); i++)
            {
                RaycastHit2D hit = Physics2D.Raycast(MonoSingleton<ScreenManager>.Instance.Camera.ScreenToWorldPoint(Input.touches[i].position), Vector2.zero);

                if (EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId))
                {
                    // Player ids are one lower than turn values: player id 0 plays on turn value
                    // 1.
                    if (MonoSingleton<GameManager>.Instance.LocalPlayer.Id + 1 != (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value && hit.collider != null && hit.collider.tag == "Grid")
                        break;

                    return;
                }
            }

            UnselectAction();
        }
    }

    public void UnselectAction()
    {
        // Setting isOn fires OnValueChanged through the listener added in Awake, which handles the
        // deselection.
        toggle.isOn = false;
    }

    private void ToggleStateTurnCheck()
    {
        //Enable/Disable toggle based on ressources and gameplay turn
        if (playerView.Player.Id + 1 != (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value || !available)
            DisableToggle();
        else if (EnoughRessources)
            EnableToggle();
        else
            DisableToggle();
    }

    /// <summary>
    /// Also reached from code, since UnselectAction and ForceSelectCommanderRedAction change isOn.
    /// </summary>
    private void OnValueChanged(bool selected)
    {
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign)
        {
            //If selected value on toggle wasn't changed or the action is null (which it shouldn't be normally) do not do anything
            if (selected == previousValue || action == null)
                return;

            previousValue = selected;

            //Notify battle view of action being changed
            if (selected)
            {
                if (!disabled)
                {
                    MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnShipActionChanged, this);
                    MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnActionPanelSelected, panel);
                    // PlayerId is sent as 0 when the network state is Remote, otherwise as the
                    // local GameManager player id.
                    MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.SHIP_ABILITY_SELECTED, new PlayLinkMessageShipAbilitySelected
                    {
                        PlayerId = MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value == ENetworkGameState.Remote ? 0 : MonoSingleton<GameManager>.Instance.PlayerId,
                        Type = panel.Type,
                        ActionType = action.ActionColorType
                    });

                    //Instantiating target overlay on the grid depending on the selected action we are toggling on
                    Vector2 gridPos = new Vector2();
                    EDirection dir = EDirection.RIGHT;

                    var targetOverlayList = new System.Collections.Generic.List<TargetOverlayBase>();

                    switch (action.TargetingType)
                    {
                        case ETargetingType.Path:
                            // One overlay per NbTargeting. Index 0 starts at cell (0,0) facing UP,
                            // index 1 at (0,0) facing DOWN, index 2 at (9,9) facing LEFT. A higher
                            // index keeps the previous index's position and direction.
                            for (int i = 0; i < action.NbTargeting; i++)
                            {
                                switch (i)
                                {
                                    case 0:
                                        gridPos = new Vector2(0, 0);
                                        dir = EDirection.UP;
                                        break;
                                    case 1:
                                        gridPos = new Vector2(0, 0);
                                        dir = EDirection.DOWN;
                                        break;
                                    case 2:
                                        gridPos = new Vector2(9, 9);
                                        dir = EDirection.LEFT;
                                        break;
                                }

                                // Spawned at the world position of the chosen grid cell and
                                // parented under the enemy grid; only the first effect zone is
                                // passed in.
                                TargetOverlayPath targetOverlay = Instantiate(targetOverlayPrefab, MonoSingleton<PlacementGridManager>.Instance.GridCells[(int)gridPos.x, (int)gridPos.y].transform.position, Quaternion.identity, battleView.EnemyGrid.transform).GetComponent<TargetOverlayPath>();
                                targetOverlay.Init(gridPos, dir, action.ActionEffectZone[0]);
                                targetOverlayList.Add(targetOverlay);
                            }

                            MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnTargetOverlayPlaced, targetOverlayList);
                            break;
                        case ETargetingType.Pattern:
                            // A single overlay placed at cell (4,4) facing RIGHT.
                            gridPos = new Vector2(4, 4);
                            TargetOverlayPattern targetOverlayPattern = Instantiate(targetOverlayPrefab, MonoSingleton<PlacementGridManager>.Instance.GridCells[(int)gridPos.x, (int)gridPos.y].transform.position, Quaternion.identity, battleView.EnemyGrid.transform).GetComponent<TargetOverlayPattern>();
                            targetOverlayPattern.Init(gridPos, EDirection.RIGHT, action.ActionEffectZone[0]);
                            targetOverlayList.Add(targetOverlayPattern);

                            MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnTargetOverlayPlaced, targetOverlayList);
                            break;
                    }

                    // Animator layer 2 shows the selected look; deselecting sets its weight back
                    // to 0.
                    animator.SetLayerWeight(2, 1);
                }
                else
                {
                    // A disabled toggle still shows as selected and notifies listeners, but the
                    // ongoing battle action is cancelled and no overlay is placed.
                    animator.SetLayerWeight(2, 1);
                    battleView.DisableCurrentAction();
                    MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnShipActionChanged, this);
                    MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.SHIP_ABILITY_SELECTED, new PlayLinkMessageShipAbilitySelected
                    {
                        PlayerId = MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value == ENetworkGameState.Remote ? 0 : MonoSingleton<GameManager>.Instance.PlayerId,
                        Type = panel.Type,
                        ActionType = action.ActionColorType
                    });
                }
            }
            else
            {
                animator.SetLayerWeight(2, 0);
                // Re-evaluating after deselection restores the enabled or disabled look for the
                // current turn and resources.
                ToggleStateTurnCheck();
            }

            //No action selected so disable the ongoing action
            if (!battleView.AnyAbilitiesToggleOn)
            {
                battleView.DisableCurrentAction();
                MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnNoActionSelected);
            }
        }
    }

    private void EnableToggle()
    {
        // In Campaign outside ClashAtSea, an inactive animator leaves both the look and the
        // disabled flag unchanged.
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || (MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign && animator.isActiveAndEnabled))
        {
            // Layer 1 carries the disabled look, so a weight of 0 hides it and DisableToggle sets
            // it to 1.
            animator.SetLayerWeight(1, 0);
            animator.SetTrigger("Normal");
            disabled = false;
        }
    }

    private void DisableToggle()
    {
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea || (MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign && animator.isActiveAndEnabled))
        {
            animator.SetLayerWeight(1, 1);
            disabled = true;
        }
    }

    public void SetToggleAvailability(bool aAvailable)
    {
        // Setting true doesn't enable the toggle at once; the next Update or turn check does.
        available = aAvailable;
        if (!available)
            DisableToggle();
    }

    private void OnTurnBeginReceived(EPlayerTurn playerTurn)
    {
        // A new turn first drops any selection, then recomputes the state. For the local player on
        // their own turn, it selects the commander red action.
        if (toggle.isOn)
            UnselectAction();

        ToggleStateTurnCheck();

        if (playerView.IsLocalPlayer && MonoSingleton<GameManager>.Instance.PlayerId + 1 == (int)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
        {
            ForceSelectCommanderRedAction();
        }
    }

    private void ForceSelectCommanderRedAction()
    {
        // Only the commander's red button reacts; setting isOn runs the selection path in
        // OnValueChanged.
        if (action.ActionColorType == EActionColorType.Red && panel.Type == EShipType.Commander)
            toggle.isOn = true;
    }

    private void SetActionByFleet()
    {
        // Commander actions come from the GameManager; other ships use the first fleet ship of the
        // panel's type. First throws InvalidOperationException when nothing matches, both here and
        // on the next line.
        ShipAction[] newActionArray = panel.Type == EShipType.Commander ? MonoSingleton<GameManager>.Instance.CommanderActions : playerView.Player.FleetData.Ships.First(x => x.ShipType == panel.Type).Actions;
        action = newActionArray.First(x => x.ActionColorType == actionType);
        targetOverlayPrefab = MonoSingleton<GameManager>.Instance.GetTargetOverlay(action.TargetingType);
        m_CostText.SetText(action.Cost.ToString());
    }
}
