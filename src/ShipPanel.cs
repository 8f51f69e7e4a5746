/*
 * Drives the side panel for one ship type. It shows that type's art for the current fleet, starts
 * a drag that brings the ship onto the grid, and toggles placement on press. Panel drag events go
 * to its ShipGridImage after checks for allowed interaction and the campaign lock, and the ship
 * reports back through OnShipPlaced. The m_ShipPlaced flag mirrors the ship and, with those
 * checks, sets the animator state every frame. Panels register by ship type with
 * PlacementGridManager in Awake and unregister in OnDestroy.
 */
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShipPanel : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField]
    private ShipGridImage m_PlayerShip;

    [SerializeField]
    private ShipGridImage m_EnemyShip;

    [SerializeField]
    private EShipType m_ShipType;

    [SerializeField]
    private GameObject m_ShipGridImagePrefab;

    private Animator animator;

    private Image m_Visual;

    [SerializeField]
    private Image m_ClassicImage;

    [SerializeField]
    private Image m_OrcImage;

    [SerializeField]
    private Image m_TechImage;

    [SerializeField]
    private Image m_PirateImage;

    private bool campaignDisabled;

    private bool m_ShipPlaced;

    /// <summary>
    /// Gate for every drag and press, set from outside through AllowInterraction.
    /// </summary>
    private bool IsInterractionAllowed;

    /// <summary>
    /// Cached in Start so that OnDestroy can choose which fleet to unsubscribe from.
    /// </summary>
    ENetworkGameState network;

    public EShipType ShipType => m_ShipType;

    public void AllowInterraction(bool allow)
    {
        IsInterractionAllowed = allow;
    }

    private void Awake()
    {
        MonoSingleton<PlacementGridManager>.Instance.RegisterShipPanel(m_ShipType, this);
        animator = GetComponent<Animator>();
        animator.SetInteger("state", 0);
    }

    private void Start()
    {
        network = MonoSingleton<GameManager>.Instance.Battle.NetworkState;
        m_PlayerShip.Init(this);
        SetShipVisualResource();
        MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;
    }

    private void Fleet_OnFleetInformationChanged(Fleet obj)
    {
        SetShipVisualResource();
    }

    private void OnDestroy()
    {
        if (network == ENetworkGameState.Remote)
        {
            MonoSingleton<GameManager>.Instance.Players[0].Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
        }
        else
        {
            MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
        }
        MonoSingleton<PlacementGridManager>.Instance.UnregisterShipPanel(m_ShipType);
    }

    /// <summary>
    /// Animator state 0 only when interaction is allowed, the panel is not locked and no ship is
    /// placed; every other case gives state 1. Because it runs each frame, this decides the state
    /// that remains.
    /// </summary>
    private void Update()
    {
        if (!IsInterractionAllowed || campaignDisabled)
        {
            animator.SetInteger("state", 1);
        }
        else if (!m_ShipPlaced)
        {
            animator.SetInteger("state", 0);
        }
        else
        {
            animator.SetInteger("state", 1);
        }
    }

    /// <summary>
    /// Starts the ship's drag first, then makes it face RIGHT and moves it onto the panel before
    /// activating it; ShipGridImage.OnEndDrag relies on that horizontal direction when it sorts
    /// anchors.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!IsInterractionAllowed || campaignDisabled)
        {
            return;
        }

        m_PlayerShip.OnBeginDrag(eventData);
        m_PlayerShip.RotateShip(EDirection.RIGHT);
        m_PlayerShip.transform.position = transform.position;
        m_PlayerShip.gameObject.SetActive(value: true);       
    }

    public void OnDrag(PointerEventData eventData)
    {        
        if (!IsInterractionAllowed || campaignDisabled)
        {
            return;
        }

        // Forwarded only for a placed ship; the ship's own OnDrag does nothing, since movement
        // happens in its Update.
        if(m_ShipPlaced) m_PlayerShip.OnDrag(eventData);
       
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!IsInterractionAllowed || campaignDisabled)
        {
            return;
        }

        // A drop where not every ship cell lies over an anchor discards the ship: it is hidden and
        // both placed flags are cleared instead of forwarding the drop.
        if (!m_PlayerShip.VerifyPositionOnEndDrag())
        {
            m_PlayerShip.gameObject.SetActive(false);
            m_PlayerShip.IsDragging = false;
            m_PlayerShip.ShipPlaced = false;
            m_ShipPlaced = false;
            return;
        }

        m_PlayerShip.OnEndDrag(eventData);
    }

    /// <summary>
    /// Ignored while any popup or modal popup is open. A placed ship is removed; otherwise the ship
    /// is placed facing RIGHT at (4, 4), read as (column, row) and clamped by the ship to a cell
    /// where it fits.
    /// </summary>
    public void OnPanelPress()
    {
        if (!IsInterractionAllowed) 
            return;
        if(ToolkitUI.ScreenManagement.ScreenManager.Instance.GetAllScreenFromLayer(EScreenLayers.Popup).Count != 0) 
            return;
        if (ToolkitUI.ScreenManagement.ScreenManager.Instance.GetAllScreenFromLayer(EScreenLayers.ModalPopup).Count != 0)
            return;
        if (campaignDisabled)
            return;
        
        if (m_ShipPlaced)
        {
            RemoveShip();
            MonoSingleton<ToolkitEvent.EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
        }
        else if (!m_PlayerShip.IsDragging)
        {
            SetShipOnGrid(new Vector2(4f, 4f), EDirection.RIGHT);
            MonoSingleton<ToolkitEvent.EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
        }
    }

    /// <summary>
    /// SnapToGrid re-clamps and re-parents from the indexes, so the final cell comes from there and
    /// not from this pre-positioning. The position update here uses Dispatch, while the ship's
    /// SnapToGrid sends none.
    /// </summary>
    public void SetShipOnGrid(Vector2 pos, EDirection direction)
    {
        m_ShipPlaced = true;
        GridAnchor gridAnchor = MonoSingleton<PlacementGridManager>.Instance.GridCells[(int)pos.x, (int)pos.y];
        m_PlayerShip.transform.SetParent(gridAnchor.transform);
        m_PlayerShip.transform.localPosition = Vector3.zero;
        m_PlayerShip.transform.SetParent(MonoSingleton<PlacementGridManager>.Instance.PlacementGridParentTransform, true);
        m_PlayerShip.SnapToGrid(pos, direction);
        m_PlayerShip.SetIsVisible(visible: true);
        m_PlayerShip.SetColliders(active: true);
        m_PlayerShip.gameObject.SetActive(value: true);
        OnShipPlaced();
        MonoSingleton<ToolkitEvent.EventManager>.Instance.Dispatch(EGlobalEvent.OnPlayLinkUpdateShipPosition, m_ShipType);
    }

    /// <summary>
    /// SetParent keeps the enemy ship's world position, because no local reset follows.
    /// </summary>
    public ShipGridImage SetEnemyShipOnGrid(Vector2 pos)
    {
        GridAnchor gridAnchor = MonoSingleton<PlacementGridManager>.Instance.GridCells[(int)pos.x, (int)pos.y];
        m_EnemyShip.transform.SetParent(gridAnchor.transform);
        return m_EnemyShip;
    }

    /// <summary>
    /// Called by the ship after a successful drop and by SetShipOnGrid.
    /// </summary>
    public void OnShipPlaced()
    {
        animator.SetInteger("state", 1);
        m_ShipPlaced = true;
        MonoSingleton<ToolkitEvent.EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
    }

    /// <summary>
    /// OnShipRemoved goes through Dispatch, while the grid update uses DispatchAsync.
    /// </summary>
    public void RemoveShip()
    {
        m_PlayerShip.OnRemoveShip();
        m_PlayerShip.gameObject.SetActive(value: false);
        m_ShipPlaced = false;
        animator.SetInteger("state", 0);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
        MonoSingleton<ToolkitEvent.EventManager>.Instance.Dispatch(EGlobalEvent.OnShipRemoved, m_ShipType);
    }

    /// <summary>
    /// Nothing in this class clears campaignDisabled, so drags and presses stay ignored from then
    /// on.
    /// </summary>
    public void CampaignDisablePanel()
    {
        campaignDisabled = true;
        animator.SetInteger("state", 1);
    }

    /// <summary>
    /// Picks the player by the same rule as the player's ShipGridImage: PlayerId locally, 1 -
    /// PlayerId in a remote game.
    /// </summary>
    private void SetShipVisualResource()
    {
        FleetData fleet;
        Player targetPlayer;
        if (MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote)
        {
            targetPlayer = MonoSingleton<GameManager>.Instance.Players[MonoSingleton<GameManager>.Instance.PlayerId];
        }
        else
        {
            targetPlayer = MonoSingleton<GameManager>.Instance.Players[1 - MonoSingleton<GameManager>.Instance.PlayerId];
        }

        fleet = targetPlayer.FleetData;
        int currentSkinId = targetPlayer.Fleet.SkinIndex;

        // Only the image of the current fleet type stays shown.
        m_ClassicImage.gameObject.SetActive(false);
        m_OrcImage.gameObject.SetActive(false);
        m_TechImage.gameObject.SetActive(false);
        m_PirateImage.gameObject.SetActive(false);

        switch (fleet.FleetType)
        {
            case EFleetType.Classic:
                m_ClassicImage.gameObject.SetActive(true);
                // When the fleet image carries a Mask, the sprite is set on its first child's
                // Image instead of on the masked image itself.
                m_Visual = m_ClassicImage.GetComponent<Mask>() != null ? m_ClassicImage.transform.GetChild(0).GetComponent<Image>() : m_ClassicImage;
                break;

            case EFleetType.Orc:
                m_OrcImage.gameObject.SetActive(true);
                m_Visual = m_OrcImage.GetComponent<Mask>() != null ? m_OrcImage.transform.GetChild(0).GetComponent<Image>() : m_OrcImage;
                break;

            case EFleetType.Tech:
                m_TechImage.gameObject.SetActive(true);
                m_Visual = m_TechImage.GetComponent<Mask>() != null ? m_TechImage.transform.GetChild(0).GetComponent<Image>() : m_TechImage;
                break;

            case EFleetType.Pirate:
                m_PirateImage.gameObject.SetActive(true);
                m_Visual = m_PirateImage.GetComponent<Mask>() != null ? m_PirateImage.transform.GetChild(0).GetComponent<Image>() : m_PirateImage;
                break;
        }

        // The panel sprite comes from the current skin for this ship type; other types leave it
        // unchanged.
        switch (m_ShipType)
        {
            case EShipType.AircraftCarrier:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].CarrierPanelImage;
                break;
            case EShipType.Battleship:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].BattleshipPanelImage;
                break;
            case EShipType.Destroyer:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].DestroyerPanelImage;
                break;
            case EShipType.Submarine:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].SubmarinePanelImage;
                break;
            case EShipType.PatrolBoat:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].PatrolBoatPanelImage;
                break;
        }
    }
}
