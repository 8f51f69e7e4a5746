/*
 * Base behaviour for a draggable, tap-to-rotate overlay on the enemy grid, whose child cells are
 * spawned from a prefab and move and rotate with it. Init must run first: it caches the battle
 * view and adds a trigger BoxCollider2D. While a drag is in progress, Update calls FollowFinger
 * each frame, and subclass overrides turn the pointer position into grid indices and call
 * SnapToGrid. A drag start records position, rotation, direction and indices. A pointer release
 * either ends the drag or, as a tap, rotates the overlay and dispatches OnTargetOverlayChange.
 */
using System.Collections.Generic;
using System.Linq;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using ToolkitAudio;
using UnityEngine;
using UnityEngine.EventSystems;

public class TargetOverlayBase : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Column and row indices of the anchor cell; SnapToGrid reads GridCells[Y, X], so the row
    /// comes first in that array.
    /// </summary>
    public int X => currentXGridIndex;
    public int Y => currentYGridIndex;
    public EDirection Direction => direction;
    public bool Invalid => invalid;

    [SerializeField]
    protected GameObject targetOverlayCellPrefab;
    protected int currentXGridIndex;
    protected int currentYGridIndex;
    protected int lastYGridIndex;
    protected int lastXGridIndex;

    protected EDirection direction;
    protected bool isDragging;
    protected int followFingerId;

    protected EDirection lastDirection;
    protected Quaternion lastRotation;
    protected Vector3 spawnPos;
    protected Vector3 lastPosition;
    protected Vector3 fingerPos;
    protected Vector3 newPosition;

    protected TargetOverlayBase overlappingTarget;
    protected List<TargetOverlayCell> targetCells = new List<TargetOverlayCell>();

    protected Bounds bounds;

    protected ShipActionEffectZone zone;

    protected float cellOffsetX = 75;
    protected float cellOffsetY = 75;

    protected BoxCollider2D boxCollider;

    protected ETargetIndicatorState currentState;

    protected bool invalid;

    private TargetOverlayCell cell;

    protected InGameBattleView battleView;

    /// <summary>
    /// Z rotation in degrees for each direction, in quarter turns clockwise from RIGHT at 0; for
    /// example, UP gives -270. A direction missing from this map makes Rotate(EDirection) throw.
    /// </summary>
    protected Dictionary<EDirection, int> directionToEuler = new Dictionary<EDirection, int>
    {
        { EDirection.RIGHT, 0 },
        { EDirection.DOWN, -90 },
        { EDirection.LEFT, -180 },
        { EDirection.UP, -270 },
    };

    /// <summary>
    /// Subclasses call this at different points in their own Init, but it must run before anything
    /// reads battleView. Each call adds another BoxCollider2D.
    /// </summary>
    public virtual void Init(Vector2 spawnCoord, EDirection aDirection, ShipActionEffectZone aZone)
    {
        zone = aZone;

        battleView = ScreenManager.Instance.GetScreen<InGameScreen>(EScreen.InGame).Battle;

        boxCollider = gameObject.AddComponent<BoxCollider2D>();
        boxCollider.isTrigger = true;
    }

    /// <summary>
    /// The cell is first made under the grid cell at aCoord, so a zero local position puts it
    /// exactly on that cell. It is then reparented to this overlay while keeping its world
    /// position, so it follows later moves and rotations. aCoord.y selects the row and aCoord.x the
    /// column, and coordinates outside the grid fail at the lookup.
    /// </summary>
    protected TargetOverlayCell InstantiateCell(Vector2 aCoord)
    {
        Transform parent = PlacementGridManager.Instance.GridCells[(int)aCoord.y, (int)aCoord.x].transform;
        GameObject go = Instantiate(targetOverlayCellPrefab, spawnPos, Quaternion.identity, parent);
        cell = go.GetComponent<TargetOverlayCell>();
        cell.transform.localPosition = Vector3.zero;
        cell.transform.SetParent(transform, true);
        cell.Init(this);
        targetCells.Add(cell);
        return cell;
    }

    /// <summary>
    /// FollowFinger runs only between a drag start and the matching pointer release.
    /// </summary>
    protected virtual void Update()
    {
        if (isDragging)
        {
            FollowFinger();
        }
    }

    public virtual void ForceMoveTarget(Vector2 pos) { }

    /// <summary>
    /// The base method only samples the pointer in world space. Linq First throws if no current
    /// touch has followFingerId.
    /// </summary>
    protected virtual void FollowFinger()
    {
        newPosition = transform.position;
        // followFingerId is the pointer id from the drag event: the touch with that finger id, or
        // the mouse when no finger is down.
        fingerPos = ScreenManager.Instance.Camera.ScreenToWorldPoint(Input.touchCount > 0 ? (Vector3)Input.touches.First(x => x.fingerId == followFingerId).position : Input.mousePosition);
    }

    /// <summary>
    /// Parenting to the target grid cell and zeroing the local position centres the overlay on that
    /// cell. Parenting it back to EnemyGridTransform with worldPositionStays true keeps that world
    /// position and rotation.
    /// </summary>
    protected void SnapToGrid()
    {
        transform.SetParent(PlacementGridManager.Instance.GridCells[currentYGridIndex, currentXGridIndex].transform, true);
        transform.localPosition = Vector3.zero;
        transform.SetParent(PlacementGridManager.Instance.EnemyGridTransform, true);
    }

    /// <summary>
    /// Records where the overlay stood, and its direction and indices, before any movement.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        followFingerId = eventData.pointerId;

        isDragging = true;

        lastPosition = transform.position;
        lastRotation = transform.rotation;
        lastDirection = direction;

        lastXGridIndex = currentXGridIndex;
        lastYGridIndex = currentYGridIndex;
    }

    public void OnDrag(PointerEventData eventData) { }

    /// <summary>
    /// isDragging is not cleared here; OnPointerUp clears it when the dragging pointer is released.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)       
    {
        followFingerId = 0;

        EventManager.Instance.DispatchAsync(EGlobalEvent.OnTargetOverlayChange, this, false);
    }

    /// <summary>
    /// Subclass overrides advance direction before calling this, so here the current direction is
    /// only applied, after snapping to the current indices.
    /// </summary>
    protected virtual void Rotate()
    {
        SnapToGrid();
        Rotate(direction);
        SoundManager.Instance.Play("Battle_Cube_Sfx_Ship_Rotate_01");
    }

    /// <summary>
    /// Only the z Euler angle changes, so any x and y tilt is kept. For example, LEFT sets z to
    /// -180.
    /// </summary>
    protected void Rotate(EDirection aDirection)
    {
        direction = aDirection;
        Vector3 euler = transform.eulerAngles;
        euler.z = directionToEuler[direction];
        transform.eulerAngles = euler;
    }

    public void OnPointerDown(PointerEventData eventData) { }

    /// <summary>
    /// There are three cases. Releasing the dragging pointer ends the drag without rotating.
    /// Releasing another pointer during a drag is ignored. Releasing with no drag in progress
    /// counts as a tap, which rotates the overlay and notifies listeners.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isDragging && eventData.pointerId == followFingerId)
        {
            isDragging = false;
            return;
        }

        if (isDragging)
        {
            return;
        }

        Rotate();

        EventManager.Instance.Dispatch(EGlobalEvent.OnTargetOverlayChange, this, false);
    }

    /// <summary>
    /// Sends the same state, validity and direction to every cell. The direction parameter hides
    /// the field of the same name.
    /// </summary>
    protected void SetTargetState(ETargetIndicatorState state, bool valid, EDirection direction)
    {
        for (int i = 0; i < targetCells.Count; i++)
        {
            targetCells[i].SetAnimatorState(state, valid, direction);
        }
    }
}
