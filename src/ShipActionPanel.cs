/*
 * Drives the animator state of one ship's action panel in a player's in-game view and sets the
 * panel's ship sprite from the player's fleet skin. Start registers the panel with its
 * PlayerInGameView and subscribes to global events. Init runs either at once or, during campaign
 * placement, after the grid-ready or skip-placement event. Every state change writes the
 * animator's "state" integer and records it in currentAnimatorState so OnEnable can restore it.
 * The closed and selected flags decide which transitions apply, Update refreshes the state every
 * frame, and OnDestroy removes the subscriptions Start and Init added.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ShipActionPanel : MonoBehaviour
{
    [SerializeField]
    private PlayerInGameView playerView;
    [SerializeField]
    private EShipType type;
    private Animator animator;
    /// <summary>
    /// Per-action toggles: Update reads their Available flag and SetShipActionAvailability changes
    /// it by array index.
    /// </summary>
    [SerializeField] private ShipActionToggle[] toggles;
    [SerializeField]
    private Image Visual;
    /// <summary>
    /// One background per fleet type for Classic mode; SetShipVisual hides all four and re-enables
    /// only the one matching the fleet type.
    /// </summary>
    [SerializeField]
    private Image classicClassicVisual;
    [SerializeField]
    private Image classicOrcVisual;
    [SerializeField]
    private Image classicTechVisual;
    [SerializeField]
    private Image classicPirateVisual;
    /// <summary>
    /// Set by ClosePanel and cleared only when a campaign enemy ship of this type is placed; while
    /// true, SelectPanel forces the Closed look, UnSelectPanel does nothing and DisablePanel acts
    /// only with overrideClosed.
    /// </summary>
    private bool closed = false;
    /// <summary>
    /// Stops Start, OnGridReadyReceived and OnSkipPlacementReceived from starting Init again once
    /// it has begun.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// True only after SelectPanel on an open panel; while it is set, Classic-mode Update skips its
    /// per-frame state refresh.
    /// </summary>
    private bool selected = false;
    /// <summary>
    /// Last value written to the animator's state parameter, written again in OnEnable.
    /// </summary>
    private EShipPanelState currentAnimatorState;

    public PlayerInGameView PlayerView { get => playerView;  }
    public EShipType Type { get => type; }
    public bool Closed { get => closed; }

    private void Awake()
    {
        // The Animator must sit on the same GameObject; every state method writes to it.
        animator = GetComponent<Animator>();

    }

    void Start()
    {
        // Init starts now unless this is a campaign still in a ship-placement turn state; in that
        // case the grid-ready or skip-placement event starts it later.
        if(MonoSingleton<GameManager>.Instance.Battle.BattleType != EBattle.Campaign ||

            (MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign &&
             MonoSingleton<GameManager>.Instance.Battle.TurnState != ETurnState.PlaceShip &&
             MonoSingleton<GameManager>.Instance.Battle.TurnState != ETurnState.CampaignPlaceShip))
        { 
            if(!initialized)
                StartCoroutine(Init());
        }
        // Registration and the listeners below are added whether or not Init has started, and
        // OnDestroy undoes all of them.
        playerView.RegisterShipPanel(type, this);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBeginReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener<ShipActionPanel>(EGlobalEvent.OnActionPanelSelected, OnActionPanelSelectedReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener(EGlobalEvent.OnNoActionSelected, OnNoActionSelectedReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener(EGlobalEvent.OnSkipPlacement, OnSkipPlacementReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener<EShipType>(EGlobalEvent.OnCampaignEnemyShipPlaced, OnCampaignEnemyShipPlacedReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.AddListener(EGlobalEvent.OnGridReady, OnGridReadyReceived);
    }

    public IEnumerator Init()
    {
        // Set before the first yield, so a second trigger arriving while the campaign branch is
        // waiting does not start another run.
        initialized = true;

        // Commander panels get no ship sprite and no fleet subscription.
        if (type != EShipType.Commander)
        {
            SetShipVisual();

            // Subscribes to the fleet of whichever game player this view shows, so a fleet change
            // refreshes the sprite; OnDestroy removes the handler through the same checks.
            if ((byte)playerView.Player.Id == MonoSingleton<GameManager>.Instance.LocalPlayer.Id && type != EShipType.Commander)
            {
                MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;
            }
            else if ((byte)playerView.Player.Id == MonoSingleton<GameManager>.Instance.OtherPlayer.Id && type != EShipType.Commander)
            {
                MonoSingleton<GameManager>.Instance.OtherPlayer.Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;
            }
        }

        if (MonoSingleton<GameManager>.Instance.Battle.BattleType.Value != EBattle.Campaign)
        {
            if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
            {
                // The Commander panel is hidden in Classic mode, but the turn logic below still
                // sets its animator state.
                if (type == EShipType.Commander)
                    gameObject.SetActive(false);

                // A turn value of 0 means no player has the turn yet, so the panel keeps its
                // current state until OnTurnBegin arrives.
                if ((byte)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value == 0)
                    yield break;

                // Turn values are player Id plus one: a player with Id 0 is selected when the turn
                // value is 1 and disabled otherwise.
                if ((byte)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value == (PlayerView.Player.Id + 1))
                {
                    SelectPanel();
                }
                else
                {
                    DisablePanel();
                }
            }
            else
            {
                // Outside Classic mode, panels of the non-local player are disabled and the local
                // player's panels start unselected.
                if (!playerView.IsLocalPlayer)
                    DisablePanel();
                else
                    UnSelectPanel();
            }
        }
        else
        {
            // In campaign, waits until the enemy ships have been received so that GetShipByType
            // can report whether this ship was placed.
            yield return new WaitUntil(() => MonoSingleton<PlacementGridManager>.Instance.EnemyShipReceived);

            // Any non-Commander ship that was not placed gets a closed panel.
            if (type != EShipType.Commander && !MonoSingleton<PlacementGridManager>.Instance.GetShipByType(playerView.Player.Id, type).ShipPlaced)
                ClosePanel();
        }
    }

    private void Fleet_OnFleetInformationChanged(Fleet obj)
    {
        SetShipVisual();
    }

    private void OnEnable()
    {
        // Restores the recorded state when the object is re-enabled, for example after it has been
        // deactivated.
        animator.SetInteger("state", (int)currentAnimatorState);
    }

    private void OnDestroy()
    {
        MonoSingleton<ToolkitEvent.EventManager>.Instance.RemoveListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBeginReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.RemoveListener<ShipActionPanel>(EGlobalEvent.OnActionPanelSelected, OnActionPanelSelectedReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.RemoveListener(EGlobalEvent.OnNoActionSelected, OnNoActionSelectedReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.RemoveListener(EGlobalEvent.OnSkipPlacement, OnSkipPlacementReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.RemoveListener<EShipType>(EGlobalEvent.OnCampaignEnemyShipPlaced, OnCampaignEnemyShipPlacedReceived);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.RemoveListener(EGlobalEvent.OnGridReady, OnGridReadyReceived);

        // Uses the same player checks as Init, so the handler is removed from the same fleet it
        // was added to.
        if ((byte)playerView.Player.Id == MonoSingleton<GameManager>.Instance.LocalPlayer.Id && type != EShipType.Commander)
        {
            MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
        }
        else if ((byte)playerView.Player.Id == MonoSingleton<GameManager>.Instance.OtherPlayer.Id && type != EShipType.Commander)
        {
            MonoSingleton<GameManager>.Instance.OtherPlayer.Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
        }
        playerView.UnregisterShipPanel(type);
    }

    /// <summary>
    /// Reapplies the panel state every frame, so the turn value and toggle availability override
    /// most one-off changes made by the event handlers.
    /// </summary>
    private void Update()
    {
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
        {
            if (!selected)
            {
                if (closed)
                {
                    // A closed panel keeps the plain Closed look on its owner's turn and switches
                    // to ClosedDisabled on the other player's turn.
                    if (playerView.Player.Id + 1 == (byte)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
                    {
                        animator.SetInteger("state", (int)EShipPanelState.Closed);
                        currentAnimatorState = EShipPanelState.Closed;
                    }
                    else
                    {
                        animator.SetInteger("state", (int)EShipPanelState.ClosedDisabled);
                        currentAnimatorState = EShipPanelState.ClosedDisabled;
                    }
                    return;
                }

                if (PlayerView.Player.Id + 1 == (byte)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
                {
                    // Each toggle overwrites the state in turn, so the last toggle in the array
                    // decides between disabled and unselected; with an empty array the state is
                    // left as it was.
                    for (int i = 0; i < toggles.Length; i++)
                    {
                        if (!toggles[i].Available)
                        {
                            DisablePanel();
                        }
                        else
                        {
                            UnSelectPanel();
                        }
                    }
                }
                else
                {
                    DisablePanel();
                }
            }
        }
        else
        {
            // Outside Classic mode only closed panels are refreshed; open panels keep whatever the
            // event handlers set.
            if (closed)
            {
                if (playerView.Player.Id + 1 == (byte)MonoSingleton<GameManager>.Instance.Battle.PlayerTurn.Value)
                {
                    animator.SetInteger("state", (int)EShipPanelState.Closed);
                    currentAnimatorState = EShipPanelState.Closed;
                }
                else
                {
                    animator.SetInteger("state", (int)EShipPanelState.ClosedDisabled);
                    currentAnimatorState = EShipPanelState.ClosedDisabled;
                }
                return;
            }
        }
    }

    public void ClosePanel()
    {
        // Clearing selected lets Classic-mode Update reach its closed branch again, and that
        // branch keeps the panel closed from then on.
        animator.SetInteger("state", (int)EShipPanelState.Closed);
        currentAnimatorState = EShipPanelState.Closed;
        closed = true;
        selected = false;
    }

    public void DisablePanel(bool overrideClosed = false)
    {
        // overrideClosed lets a caller apply the disabled look to a closed panel; selected is
        // cleared, so Classic-mode Update takes over again.
        if (!closed || overrideClosed)
        {
            if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
            {
                animator.SetInteger("state", (int)EShipPanelState.Disabled);
                currentAnimatorState = EShipPanelState.Disabled;
            }
            else
            {
                animator.SetInteger("state", (int)EShipPanelState.ClassicDisabled);
                currentAnimatorState = EShipPanelState.ClassicDisabled;
            }
            selected = false;

        }
    }

    public void SelectPanel()
    {
        // An open panel becomes Idle in Classic mode or Classic otherwise and is marked selected;
        // a closed panel only shows Closed and stays unselected.
        if (!closed)
        {
            if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
            {
                animator.SetInteger("state", (int)EShipPanelState.Idle);
                currentAnimatorState = EShipPanelState.Idle;
            }
            else
            {
                animator.SetInteger("state", (int)EShipPanelState.Classic);
                currentAnimatorState = EShipPanelState.Classic;
            }
            selected = true;
        }
        else
        {
            animator.SetInteger("state", (int)EShipPanelState.Closed);
            currentAnimatorState = EShipPanelState.Closed;
        }
    }

    public void UnSelectPanel()
    {
        // Has no effect outside Classic mode or on a closed panel.
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic && !closed)
        {
            animator.SetInteger("state", (int)EShipPanelState.Unselected);
            currentAnimatorState = EShipPanelState.Unselected;
            selected = false;
        }
    }

    private void OnTurnBeginReceived(EPlayerTurn playerTurn)
    {

        // Only Classic mode reacts to the turn change; in other modes the panel state comes from
        // the selection events.
        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
        {
            if ((byte)playerTurn == PlayerView.Player.Id + 1)
            {
                SelectPanel();
            }
            else
            {
                DisablePanel();
            }
        }
    }

    private void OnActionPanelSelectedReceived(ShipActionPanel panel)
    {
        // Only the local player's panels react: the chosen panel is selected and the other open
        // panels are unselected.
        if (playerView.IsLocalPlayer)
        {
            if (panel == this)
            {
                SelectPanel();
            }
            else if (!closed)
            {
                UnSelectPanel();
            }
        }
    }

    private void OnNoActionSelectedReceived()
    {
        // Clears the selection on the local player's open panels when no action is chosen.
        if (playerView.IsLocalPlayer && !closed)
        {
            UnSelectPanel();
        }
    }

    private void SetShipVisual()
    {
        // skinIndex must be a valid index into the fleet's FleetSkins list, since every case below
        // reads that entry.
        int skinIndex = playerView.Player.Fleet.SkinIndex;
        FleetData data = playerView.Player.FleetData;

        if (MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.Classic)
        {
            // Classic mode swaps the generic image for the background matching the fleet type, and
            // only that one stays shown; a fleet type not listed gives no images and sets no sprite.
            Visual.gameObject.SetActive(false);
            classicClassicVisual.gameObject.SetActive(false);
            classicOrcVisual.gameObject.SetActive(false);
            classicTechVisual.gameObject.SetActive(false);
            classicPirateVisual.gameObject.SetActive(false);

            List<Image> classicImages = new List<Image>();
            //on set la bonne image de fond
            switch (data.FleetType)
            {
                case EFleetType.Classic:
                    classicClassicVisual.gameObject.SetActive(true);
                    if (classicClassicVisual.GetComponent<Mask>() != null)
                    {
                        classicImages = classicClassicVisual.GetComponentsInChildren<Image>().ToList();
                    }
                    else
                    {
                        classicImages.Add(classicClassicVisual);
                    }
                    break;
                case EFleetType.Orc:
                    classicOrcVisual.gameObject.SetActive(true);
                    if (classicOrcVisual.GetComponent<Mask>() != null)
                    {
                        classicImages = classicOrcVisual.GetComponentsInChildren<Image>().ToList();
                    }
                    else
                    {
                        classicImages.Add(classicOrcVisual);
                    }
                    break;
                case EFleetType.Tech:
                    classicTechVisual.gameObject.SetActive(true);
                    if (classicTechVisual.GetComponent<Mask>() != null)
                    {
                        classicImages = classicTechVisual.GetComponentsInChildren<Image>().ToList();
                    }
                    else
                    {
                        classicImages.Add(classicTechVisual);
                    }
                    break;
                case EFleetType.Pirate:
                    classicPirateVisual.gameObject.SetActive(true);
                    if (classicPirateVisual.GetComponent<Mask>() != null)
                    {
                        classicImages = classicPirateVisual.GetComponentsInChildren<Image>().ToList();
                    }
                    else
                    {
                        classicImages.Add(classicPirateVisual);
                    }
                    break;
            }

            // A masked background yields its own Image followed by its child Images, so index 0 is
            // skipped. For example, a mask with two child images gives a count of 3 and both
            // children get the sprite. A single image, either unmasked or a mask without child
            // images, gets the sprite itself.
            int startIndex = classicImages.Count == 1 ? 0 : 1;
            for (int i = startIndex; i < classicImages.Count; i++)
            {
                //on set l'image du vaisseau
                switch (type)
                {
                    case EShipType.AircraftCarrier:
                        classicImages[i].sprite = data.SkinData.FleetSkins[skinIndex].CarrierPanelImage;
                        break;
                    case EShipType.Battleship:
                        classicImages[i].sprite = data.SkinData.FleetSkins[skinIndex].BattleshipPanelImage;
                        break;
                    case EShipType.Destroyer:
                        classicImages[i].sprite = data.SkinData.FleetSkins[skinIndex].DestroyerPanelImage;
                        break;
                    case EShipType.Submarine:
                        classicImages[i].sprite = data.SkinData.FleetSkins[skinIndex].SubmarinePanelImage;
                        break;
                    case EShipType.PatrolBoat:
                        classicImages[i].sprite = data.SkinData.FleetSkins[skinIndex].PatrolBoatPanelImage;
                        break;
                }
            }
        }
        else
        {
            // Outside Classic mode only the generic Visual image gets the ship sprite; a type with
            // no case, such as Commander, leaves it unchanged.
            switch (type)
            {
                case EShipType.AircraftCarrier:
                    Visual.sprite = data.SkinData.FleetSkins[skinIndex].CarrierPanelImage;
                    break;
                case EShipType.Battleship:
                    Visual.sprite = data.SkinData.FleetSkins[skinIndex].BattleshipPanelImage;
                    break;
                case EShipType.Destroyer:
                    Visual.sprite = data.SkinData.FleetSkins[skinIndex].DestroyerPanelImage;
                    break;
                case EShipType.Submarine:
                    Visual.sprite = data.SkinData.FleetSkins[skinIndex].SubmarinePanelImage;
                    break;
                case EShipType.PatrolBoat:
                    Visual.sprite = data.SkinData.FleetSkins[skinIndex].PatrolBoatPanelImage;
                    break;
            }
        }
    }

    private void OnGridReadyReceived()
    {
        // Campaign counterpart of the delayed start in Start: the panel initialises once the
        // placement grid reports ready.
        if (MonoSingleton<GameManager>.Instance.Battle.BattleType == EBattle.Campaign && !initialized)
            StartCoroutine(Init());
    }

    //used to initialize panel if the user skips placement
    private void OnSkipPlacementReceived()
    {
        // Not limited to campaign battles; the initialized flag alone prevents a second start.
        if (!initialized)
            StartCoroutine(Init());
    }

    public void SetShipActionAvailability(int actionIndex, bool available)
    {
        // actionIndex must be within the toggles array; availability set here is read by
        // Classic-mode Update on the next frame.
        toggles[actionIndex].SetToggleAvailability(available);
    }

    private void OnCampaignEnemyShipPlacedReceived(EShipType aType)
    {
        // Reacts only on the opponent's panel for the ship type just placed.
        if(aType == type && !playerView.IsLocalPlayer)
        {
            // Forces a closed enemy panel into the disabled look once that ship is on the board;
            // the closed flag is cleared so Update does not close it again.
            closed = false;
            DisablePanel(true);
        }
    }
}
