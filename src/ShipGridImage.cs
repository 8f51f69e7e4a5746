/*
 * Lets the player drag a ship onto the placement grid, tap it to turn it a quarter turn, and snap
 * it to grid cells by index. A ship registers with PlacementGridManager and then deactivates
 * itself until ShipPanel activates it and forwards the first drag. While unplaced it follows the
 * touch, and on release it takes its cell from the grid anchors that its child capsule overlaps.
 * Once placed, a drag moves it cell by cell by turning the touch into X and Y indexes, which
 * ClampToGridBorders keeps inside ranges that CalculateClampByRotation derives from length, center
 * cell and direction. Trigger callbacks track overlaps with other ships and blocked cells, and
 * these decide Valid, which can send a drop back to where the drag began.
 */
using System.Collections.Generic;
using System.Linq;
using ToolkitAudio;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShipGridImage : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Both anchor-overlap queries use this filter (placement on release and
    /// VerifyPositionOnEndDrag), so it decides which colliders count as grid cells under the ship.
    /// </summary>
    [SerializeField]
    private ContactFilter2D contactFilterForVerificationWithGridAnchors;

    /// <summary>
    /// lastRotation, lastPosition, lastDirection and the two last grid indexes form one snapshot
    /// that OnBeginDrag takes when a placed ship is picked up; ResetPosition restores all of them
    /// on an invalid drop.
    /// </summary>
    private Quaternion lastRotation;

    private Vector3 lastPosition;

    private Vector3 fingerPos;

    private Vector3 newPosition;

    private Vector3 screenPoint = new Vector3(0, 0, 10);

    private Vector3 offset;

    /// <summary>
    /// Inclusive minimum (x) and maximum (y) for currentXGridIndex, set by CalculateClampByRotation
    /// so that every cell of the ship stays on the grid.
    /// </summary>
    private Vector2 horizontalIndexClamp;

    /// <summary>
    /// Inclusive minimum (x) and maximum (y) for currentYGridIndex, under the same rule as the
    /// horizontal range.
    /// </summary>
    private Vector2 verticalIndexClamp = Vector2.zero;

    /// <summary>
    /// Column index, used with GridXPositions and as the second index of GridCells;
    /// currentYGridIndex is the row and the first index.
    /// </summary>
    private int currentXGridIndex;

    private int currentYGridIndex;

    private int lastYGridIndex;

    private int lastXGridIndex;

    private System.Action shipPlacedCallback;

    private bool isDragging;

    private bool shipPlaced;

    private bool shipSunk;

    /// <summary>
    /// Set while this ship's trigger touches a grid anchor marked CampaignUnavailable; together
    /// with onOtherShip it makes up Valid.
    /// </summary>
    private bool onInvalidCell;

    private bool onOtherShip;

    /// <summary>
    /// Ships whose colliders currently touch this one; LateUpdate drops inactive entries so
    /// onOtherShip can clear once none are left.
    /// </summary>
    private List<ShipGridImage> overlappingShips = new List<ShipGridImage>();

    /// <summary>
    /// Enemy ships go on the enemy list, keep no fleet-change subscription, and stay parented to
    /// their grid cell after snapping.
    /// </summary>
    [SerializeField]
    private bool enemyShip;

    private bool draggable = true;

    private Rigidbody2D rb;

    private Image m_Visual;

    private ShipPanel shipPanel;

    private BoxCollider2D shipCollider;

    private CapsuleCollider2D anchorCollider;

    [SerializeField]
    private EShipType type;

    /// <summary>
    /// Number of cells the ship covers; it is also the size of the overlap result arrays, so it
    /// caps how many anchors are read.
    /// </summary>
    [SerializeField]
    private int shipLenght;

    /// <summary>
    /// Zero-based position along the ship of the cell whose indexes the ship stores; together with
    /// shipLenght it fixes how far that cell must stay from each grid edge.
    /// </summary>
    [SerializeField]
    private int centerCellIndex;

    /// <summary>
    /// Pointer id of the touch that started the drag; FollowFinger reads only that touch, and
    /// OnPointerUp ends the drag only for it.
    /// </summary>
    private int followFingerId;

    private EDirection lastDirection;

    private EDirection direction = EDirection.RIGHT;

    /// <summary>
    /// Z rotation in degrees for each direction; a tap steps RIGHT, DOWN, LEFT, UP, so each tap
    /// turns the ship by -90 degrees.
    /// </summary>
    private Dictionary<EDirection, int> directionToEuler = new Dictionary<EDirection, int> { { EDirection.RIGHT, 0 }, { EDirection.DOWN, -90 }, { EDirection.LEFT, -180 }, { EDirection.UP, -270 } };

    public int X => currentXGridIndex;

    public int Y => currentYGridIndex;

    public bool IsDragging
    {
        get
        {
            return isDragging;
        }
        set
        {
            isDragging = value;
        }
    }

    public bool ShipPlaced
    {
        get
        {
            return shipPlaced;
        }
        set
        {
            shipPlaced = value;
        }
    }

    public bool ShipSunk => shipSunk;

    /// <summary>
    /// True unless the ship overlaps another ship or a blocked cell; a placed ship reads it when it
    /// is dropped.
    /// </summary>
    public bool Valid => !onOtherShip && !onInvalidCell;

    public bool Draggable
    {
        get
        {
            return draggable;
        }
        set
        {
            draggable = value;
        }
    }

    public EShipType Type => type;

    public int CenterCellIndex => centerCellIndex;

    public EDirection Direction => direction;

    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        m_Visual = GetComponent<Image>();
        shipCollider = GetComponent<BoxCollider2D>();
        anchorCollider = GetComponentInChildren<CapsuleCollider2D>();
    }

    /// <summary>
    /// Both overlap flags are cleared so that a ship activated again starts as valid. This also
    /// runs when Start deactivates the object, so the event fires once at startup as well.
    /// </summary>
    private void OnDisable()
    {
        onOtherShip = false;
        onInvalidCell = false;
        MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnPlacementShipDisabled, this);
    }

    /// <summary>
    /// Registers the ship and, for the player's ship, snaps it to the lowest allowed cell before
    /// deactivating it. Example: facing RIGHT with centerCellIndex 2, the zero indexes clamp to
    /// column 2, row 0.
    /// </summary>
    private void Start()
    {
        if (!enemyShip)
        {
            SetVisualResource();
            MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;  
        }

        ETurnState turnState = MonoSingleton<GameManager>.Instance.Battle.TurnState;
        // Outside the two placement turn states the ship gets no collisions, no raycast hits and
        // no dragging.
        if (turnState != ETurnState.PlaceShip && turnState != ETurnState.CampaignPlaceShip)
        {
            SetColliders(active: false);
            draggable = false;
        }

        if (!enemyShip)
        {
            MonoSingleton<PlacementGridManager>.Instance.RegisterPlayerShipToList(this, type);
            CalculateClampByRotation();
            ClampToGridBorders();
        }
        else
        {
            MonoSingleton<PlacementGridManager>.Instance.RegisterEnemyShipToList(this, type);
        }

        gameObject.SetActive(value: false);
    }

    private void Fleet_OnFleetInformationChanged(Fleet obj)
    {
        SetVisualResource();
    }

    public void Init(ShipPanel aPanel, bool enemy = false)
    {
        shipPanel = aPanel;
    }

    private void OnDestroy()
    {
        if (!enemyShip)
        {
            MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
        }
    }

    /// <summary>
    /// Each frame this clears dragging when no touch is down, re-applies the inert state outside
    /// placement turns, and moves the ship while a drag is in progress.
    /// </summary>
    private void Update()
    {
        if (Input.touches.Length == 0)
        {
            isDragging = false;
        }

        ETurnState turnState = MonoSingleton<GameManager>.Instance.Battle.TurnState;
        if (turnState != ETurnState.PlaceShip && turnState != ETurnState.CampaignPlaceShip)
        {
            SetColliders(active: false);
            draggable = false;
        }

        if (isDragging)
        { 
            FollowFinger();
        }
    }

    /// <summary>
    /// Removes overlapping ships whose GameObject has been deactivated, walking backwards so that
    /// removals do not shift unvisited entries; onOtherShip clears only when the list is empty
    /// afterwards.
    /// </summary>
    private void LateUpdate()
    {
        if (overlappingShips.Count > 0)
        {
            for (int i = overlappingShips.Count - 1; i >= 0; i--)
            {
                ShipGridImage shipGrid = overlappingShips[i];
                if (!shipGrid.gameObject.activeSelf)
                {
                    overlappingShips.Remove(shipGrid);
                }
            }

            if (overlappingShips.Count == 0)
            {
                onOtherShip = false;
            }
        }
    }

    /// <summary>
    /// A placed ship jumps between cells, while an unplaced one is placed at the followed touch, or
    /// at the mouse when there are no touches. The unplaced ship is raised by twice one side of its
    /// collider's world bounds, and that side is picked by direction.
    /// </summary>
    public virtual void FollowFinger()
    {
        fingerPos = ToolkitUI.ScreenManagement.ScreenManager.Instance.Camera.ScreenToWorldPoint(Input.touches.First(x => x.fingerId == followFingerId).position);

        if (shipPlaced)
        {
            // Column is the first grid X position at or right of the finger, falling back to the
            // last one. Example: with positions -2, -1, 0, 1, finger x -0.5 gives index 2, and
            // finger x 5 falls back to index 3.
            currentXGridIndex = MonoSingleton<PlacementGridManager>.Instance.GridXPositions.IndexOf(MonoSingleton<PlacementGridManager>.Instance.GridXPositions.SkipWhile(x => x < fingerPos.x).Take(1)
                .DefaultIfEmpty(MonoSingleton<PlacementGridManager>.Instance.GridXPositions.Last())
                .Last());
            // Row is the first grid Y position at or below the finger, scanning in list order,
            // with the same fallback to the last entry.
            currentYGridIndex = MonoSingleton<PlacementGridManager>.Instance.GridYPositions.IndexOf(MonoSingleton<PlacementGridManager>.Instance.GridYPositions.SkipWhile(y => y > fingerPos.y).Take(1)
                .DefaultIfEmpty(MonoSingleton<PlacementGridManager>.Instance.GridYPositions.Last())
                .Last());
            // Clamping also snaps the transform to the chosen cell.
            ClampToGridBorders();
        }
        else if(Input.touchCount > 0)
        {
            Vector3 touchPosition = ToolkitUI.ScreenManagement.ScreenManager.Instance.Camera.ScreenToWorldPoint(Input.touches.First(x => x.fingerId == followFingerId).position);
            touchPosition.y += direction == EDirection.RIGHT || direction == EDirection.UP ? shipCollider.bounds.size.y * 2 : shipCollider.bounds.size.x * 2;
            touchPosition.z = 10;
            transform.position = touchPosition;
        }
        else
        {
            Vector3 mousePosition = ToolkitUI.ScreenManagement.ScreenManager.Instance.Camera.ScreenToWorldPoint(Input.mousePosition);
            mousePosition.y += direction == EDirection.RIGHT || direction == EDirection.UP ? shipCollider.bounds.size.y * 2 : shipCollider.bounds.size.x * 2;
            mousePosition.z = 10;
            transform.position = mousePosition;
        }
    }

    /// <summary>
    /// Derives index ranges that keep the whole ship on the grid around its stored cell. Facing
    /// RIGHT, the stored cell has centerCellIndex cells on the low side and shipLenght - 1 -
    /// centerCellIndex on the high side, and LEFT swaps the two. Example: with length 4, center 1
    /// and 10 cells, RIGHT allows X from 1 to 7 and LEFT allows X from 2 to 8. DOWN and UP apply
    /// the same pair to the Y index.
    /// </summary>
    private void CalculateClampByRotation()
    {
        switch (direction)
        {
            case EDirection.DOWN:
                horizontalIndexClamp = new Vector2(0, MonoSingleton<PlacementGridManager>.Instance.GridYPositions.Count - 1);
                verticalIndexClamp = new Vector2(centerCellIndex, MonoSingleton<PlacementGridManager>.Instance.GridXPositions.Count - 1 - (shipLenght - 1 - centerCellIndex));
                break;

            case EDirection.LEFT:
                horizontalIndexClamp = new Vector2(shipLenght - 1 - centerCellIndex, MonoSingleton<PlacementGridManager>.Instance.GridXPositions.Count - 1 - centerCellIndex);
                verticalIndexClamp = new Vector2(0, MonoSingleton<PlacementGridManager>.Instance.GridXPositions.Count - 1);
                break;

            case EDirection.UP:
                horizontalIndexClamp = new Vector2(0, MonoSingleton<PlacementGridManager>.Instance.GridYPositions.Count - 1);
                verticalIndexClamp = new Vector2(shipLenght - 1 - centerCellIndex, MonoSingleton<PlacementGridManager>.Instance.GridXPositions.Count - 1 - centerCellIndex);
                break;

            case EDirection.RIGHT:
                horizontalIndexClamp = new Vector2(centerCellIndex, MonoSingleton<PlacementGridManager>.Instance.GridYPositions.Count - 1 - (shipLenght - 1 - centerCellIndex));
                verticalIndexClamp = new Vector2(0, MonoSingleton<PlacementGridManager>.Instance.GridXPositions.Count - 1);
                break;
        }
    }

    /// <summary>
    /// Clamps both indexes into the current ranges, then puts the ship at that cell's origin by
    /// parenting it to the cell and zeroing its local position. Player ships then move under the
    /// shared placement parent while keeping that world position, while enemy ships stay children
    /// of the cell. After any direction change, call CalculateClampByRotation first.
    /// </summary>
    private void ClampToGridBorders()
    {
        currentXGridIndex = (int)Mathf.Clamp(currentXGridIndex, horizontalIndexClamp.x, horizontalIndexClamp.y);
        currentYGridIndex = (int)Mathf.Clamp(currentYGridIndex, verticalIndexClamp.x, verticalIndexClamp.y);

        transform.SetParent(MonoSingleton<PlacementGridManager>.Instance.GridCells[currentYGridIndex, currentXGridIndex].transform);
        transform.localPosition = Vector3.zero;
        if (!enemyShip)
        {
            transform.SetParent(MonoSingleton<PlacementGridManager>.Instance.PlacementGridParentTransform, true);
        }
    }

    /// <summary>
    /// Ignored during a multi-touch gesture; for a ship already on the grid it takes a snapshot so
    /// that an invalid drop can be undone.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Input.touchCount < 2)
        {
            followFingerId = eventData.pointerId;
            isDragging = true;
            if (shipPlaced)
            {
                lastPosition = transform.position;
                lastRotation = transform.rotation;
                lastDirection = direction;
                lastXGridIndex = currentXGridIndex;
                lastYGridIndex = currentYGridIndex;
                MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnShipDrag, true);
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// A placed ship either keeps the drop or is put back by ResetPosition. For an unplaced ship,
    /// the cell comes from the anchors under the capsule, and every result slot must be filled,
    /// which ShipPanel.OnEndDrag checks with VerifyPositionOnEndDrag before calling.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        followFingerId = 0;
        isDragging = false;
        if (shipPlaced)
        {
            // A drop on another ship or a blocked cell puts the ship back where the drag began.
            if (!Valid)
                ResetPosition();
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnShipDrag, false);
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnPlayLinkUpdateShipPosition, type);
        }
        else
        {
            List<GridAnchor> anchors = new List<GridAnchor>();
            // The array length caps the anchors read at one per ship cell.
            Collider2D[] results = new Collider2D[shipLenght];
            anchorCollider.OverlapCollider(contactFilterForVerificationWithGridAnchors, results);
            for (int i = 0; i < results.Length; i++)
            {
                anchors.Add(results[i].gameObject.GetComponent<GridAnchor>());
            }

            // Sorting by Coordinates.y orders the anchors along a horizontal ship, the direction
            // that ShipPanel.OnBeginDrag sets. Example: length 3, center 1, anchors at y 6, 4, 5
            // sort to 4, 5, 6 and give column 5.
            anchors = anchors.OrderBy(x => x.Coordinates.y).ToList();
            // Anchor coordinates are (row, column), so they are swapped into the column and row
            // indexes.
            currentXGridIndex = (int)anchors[centerCellIndex].Coordinates.y;
            currentYGridIndex = (int)anchors[centerCellIndex].Coordinates.x;

            ClampToGridBorders();
            SnapToGrid(true);
            shipPlaced = true;
            shipPanel.OnShipPlaced();
        }
    }

    /// <summary>
    /// Restores the snapshot from OnBeginDrag by setting the transform directly, without
    /// re-clamping or re-parenting.
    /// </summary>
    private void ResetPosition()
    {
        transform.position = lastPosition;
        transform.rotation = lastRotation;
        direction = lastDirection;
        currentXGridIndex = lastXGridIndex;
        currentYGridIndex = lastYGridIndex;
    }

    /// <summary>
    /// ClampToGridBorders does the placement; this overload only announces the new position, and
    /// only for player ships when asked.
    /// </summary>
    protected virtual void SnapToGrid(bool dispatchPlayLink = true)
    {
        if (dispatchPlayLink && !enemyShip)
        {
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnPlayLinkUpdateShipPosition, type);
        }
    }

    /// <summary>
    /// Places the ship outside a drag, reading the Vector2 as (column, row). RotateShip re-clamps
    /// and snaps, so an out-of-range cell ends at the nearest allowed one. Nothing is dispatched
    /// here.
    /// </summary>
    public virtual void SnapToGrid(Vector2 centerCellPosition, EDirection direction)
    {
        currentXGridIndex = (int)centerCellPosition.x; 
        currentYGridIndex = (int)centerCellPosition.y;
        RotateShip(direction);
        SnapToGrid(dispatchPlayLink: false);
        shipPlaced = true;
    }

    /// <summary>
    /// Advances to the next direction in the cycle and applies it. Any other value keeps its
    /// direction but is still re-applied, and the sound still plays.
    /// </summary>
    private void RotateShip()
    {
        switch (direction)
        {
            case EDirection.RIGHT:
                direction = EDirection.DOWN;
                break;
            case EDirection.DOWN:
                direction = EDirection.LEFT;
                break;
            case EDirection.LEFT:
                direction = EDirection.UP;
                break;
            case EDirection.UP:
                direction = EDirection.RIGHT;
                break;
            default:
                break;
        }

        RotateShip(direction);

        MonoSingleton<SoundManager>.Instance.Play("Battle_Cube_Sfx_Ship_Rotate_01");

    }

    /// <summary>
    /// Re-clamping after a turn can shift the ship. Example: a length-4, center-1 ship at column 8
    /// facing LEFT (range 2 to 8), set to RIGHT (range 1 to 7), moves to column 7.
    /// </summary>
    public void RotateShip(EDirection direction)
    {
        this.direction = direction;
        Vector3 rotation = transform.eulerAngles;
        rotation.z = directionToEuler[this.direction];
        transform.eulerAngles = rotation;
        CalculateClampByRotation();
        ClampToGridBorders();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    /// <summary>
    /// A release that ends the followed drag only clears the flag. A release with no drag in
    /// progress and fewer than two touches counts as a tap and turns the ship.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isDragging && eventData.pointerId == followFingerId)
        {
            isDragging = false;
        }
        else if (!isDragging && Input.touchCount < 2)
        {
            RotateShip();
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated); 
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnPlayLinkUpdateShipPosition, type);
        }
    }

    /// <summary>
    /// Turns both colliders and UI raycast hits on or off together; the Image is fetched again when
    /// the cached reference is missing.
    /// </summary>
    public void SetColliders(bool active)
    {
        shipCollider.enabled = active;
        anchorCollider.enabled = active;
        if (!m_Visual)
        {
            m_Visual = GetComponent<Image>();
        }
            
        m_Visual.raycastTarget = active;
    }

    public void SinkShip()
    {
        shipSunk = true;
    }

    /// <summary>
    /// Picks whose skin to show: the player's ship uses PlayerId, or 1 - PlayerId in a remote game,
    /// and enemy ships take the opposite. Example: PlayerId 0 in a remote game gives index 1 for
    /// the player's ship and 0 for enemies. The sprite is then the grid image for this ship type.
    /// </summary>
    public void SetVisualResource()
    {
        int playerCheckIndex;
        if (!enemyShip)
        {
            if (MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote)
            {
                playerCheckIndex = MonoSingleton<GameManager>.Instance.PlayerId;
            }
            else
            {
                playerCheckIndex = 1 - MonoSingleton<GameManager>.Instance.PlayerId;
            }
        }
        else
        {
            if (MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote)
            {
                playerCheckIndex = 1 - MonoSingleton<GameManager>.Instance.PlayerId;
            }
            else
            {
                playerCheckIndex = MonoSingleton<GameManager>.Instance.PlayerId;
            }
        }

        Player targetPlayer = MonoSingleton<GameManager>.Instance.Players[playerCheckIndex];
        var fleet = targetPlayer.FleetData;
        int currentSkinId = targetPlayer.Fleet.SkinIndex;

        switch (type)
        {
            case EShipType.AircraftCarrier:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].CarrierGridImage;
                break;
            case EShipType.Battleship:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].BattleshipGridImage;
                break;
            case EShipType.Destroyer:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].DestroyerGridImage;
                break;
            case EShipType.Submarine:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].SubmarineGridImage;
                break;
            case EShipType.PatrolBoat:
                m_Visual.sprite = fleet.SkinData.FleetSkins[currentSkinId].PatrolBoatGridImage;
                break;
        }
    }

    public void SetIsVisible(bool visible)
    {
        if (!m_Visual)
        {
            m_Visual = GetComponent<Image>();
        }
            
        m_Visual.enabled = visible;
    }

    public void OnRemoveShip()
    {
        shipPlaced = false;
    }

    /// <summary>
    /// True only when the anchor capsule overlaps shipLenght filtered colliders, one per cell.
    /// Example: a 3-cell ship half off the grid that touches 2 anchors returns false.
    /// </summary>
    public bool VerifyPositionOnEndDrag()
    {
        int check = 0;

        Collider2D[] results = new Collider2D[shipLenght];
        anchorCollider.OverlapCollider(contactFilterForVerificationWithGridAnchors, results);

        for (int i = 0; i < shipLenght; i++)
        {
            if (results[i] != null)
            {
                check++;
            }
        }

        return check == shipLenght;
    }

    /// <summary>
    /// Runs for every physics step an overlap lasts, so the flags are set again while contact
    /// continues, and OnGridUpdated goes out each such step that involves a ship or a blocked
    /// anchor.
    /// </summary>
    private void OnTriggerStay2D(Collider2D other)
    {
        bool hasReference = false;
        var shipGrid = other.GetComponent<ShipGridImage>();
        var gridAnchor = other.GetComponent<GridAnchor>();
        if (shipGrid)
        {
            if (!overlappingShips.Contains(shipGrid))
            {
                overlappingShips.Add(shipGrid);
            }
            onOtherShip = true;
            hasReference = true;
        }

        if (gridAnchor != null)
        { 
            if (gridAnchor.CampaignUnavailable)
            {
                onInvalidCell = true;
                hasReference = true;
            }
        }

        if (hasReference)
        {
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
        }
    }

    /// <summary>
    /// Clears onOtherShip when any one ship leaves; OnTriggerStay2D sets it again on the next step
    /// for ships that still touch. Anchors only count when marked CampaignUnavailable.
    /// </summary>
    private void OnTriggerExit2D(Collider2D other)
    {
        bool hasReference = false;
        var shipGrid = other.GetComponent<ShipGridImage>();
        var gridAnchor = other.GetComponent<GridAnchor>();
        if (shipGrid != null)
        {
            if (overlappingShips.Contains(shipGrid))
            {
                overlappingShips.Remove(shipGrid);
            }
            onOtherShip = false;
            hasReference = true;
        }

        if (gridAnchor != null)
        {
            if (gridAnchor.CampaignUnavailable)
            {
                onInvalidCell = false;
                hasReference = true;
            }
        }

        if (hasReference)
        {
            MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
        }
    }
}
