/*
 * Drives one overlay cell's Animator through its State, IsValid and Direction parameters. The
 * owning overlay sets these with SetAnimatorState. Validity also arrives through
 * OnTargetValidChange events, which are filtered to the parent given in Init. Unless
 * neverInvisible is set, the cell checks each frame whether it touches the enemy grid collider.
 * When it leaves the grid, it saves its state and shows Invisible; when it returns, it restores
 * the saved state. In the Unknowned state, LateUpdate holds the cell at its starting world
 * rotation.
 */
using ToolkitEvent;
using UnityEngine;

public class TargetOverlayCell : MonoBehaviour
{
    [SerializeField]
    private bool neverInvisible;

    private bool inGrid;
    private Animator animator;
    private bool valid;
    private bool initialized;

    private EDirection direction;
    private EDirection previousDirection;
    private TargetOverlayBase targetParent;
    private BoxCollider2D cellCollider;
    private BoxCollider2D gridCollider;
    private ETargetIndicatorState currentState;
    private ETargetIndicatorState previousState;

    private Quaternion originalRotation;

    private void Awake()
    {
        animator = GetComponent<Animator>();
        // Captured in Awake, before the overlay applies any rotation, and restored each frame in
        // LateUpdate for Unknowned cells.
        originalRotation = transform.rotation;
    }

    private void Start()
    {
        if (!neverInvisible)
        {
            GetColliders();
        }
        // The listener added here is removed in OnDestroy.
        EventManager.Instance.AddListener<TargetOverlayBase, bool>(EGlobalEvent.OnTargetValidChange, OnTargetValidChange);
    }

    private void OnDestroy()
    {
        EventManager.Instance.RemoveListener<TargetOverlayBase, bool>(EGlobalEvent.OnTargetValidChange, OnTargetValidChange);
    }

    public void Init(TargetOverlayBase parent)
    {
        targetParent = parent;
    }

    private void OnEnable()
    {
        UpdateAnimatorState();
    }

    private void Update()
    {
        if (!neverInvisible)
        {
            // Requires a BoxCollider2D on the cell and the enemy grid's collider, both fetched in
            // GetColliders.
            if (!Physics2D.IsTouching(cellCollider, gridCollider))
            {
                // The state and direction are saved only on the frame the cell leaves the grid, so
                // repeated frames off the grid do not overwrite the saved values with Invisible.
                if (inGrid)
                {
                    inGrid = false;
                    previousState = currentState;
                    previousDirection = direction;
                    currentState = ETargetIndicatorState.Invisible;
                }

                // Invisible is forced on every frame off the grid. This overrides any
                // SetAnimatorState call made meanwhile, whose values go into the restore fields
                // instead.
                currentState = ETargetIndicatorState.Invisible;
            }
            else
            {
                // inGrid starts false, so the first frame of contact restores previousState, which
                // SetAnimatorState has seeded.
                if (!inGrid)
                {
                    inGrid = true;
                    currentState = previousState;
                    direction = previousDirection;
                }
            }
        }

        UpdateAnimatorState();
    }

    private void LateUpdate()
    {
        // Runs after the parent overlay has rotated during Update, and undoes that rotation for
        // this cell.
        if (currentState == ETargetIndicatorState.Unknowned)
        {
            transform.rotation = this.originalRotation;
        }
    }

    private void GetColliders()
    {
        cellCollider = GetComponent<BoxCollider2D>();
        gridCollider = GameManager.Instance.BattleView.EnemyGrid.GridCollider;
    }

    public void SetAnimatorState(ETargetIndicatorState aState, bool aValid, EDirection aDirection)
    {
        currentState = aState;
        valid = aValid;
        this.direction = aDirection;

        // The first state set, and any set while the cell is off the grid, also seeds the restore
        // values, so the cell returns to the state last set.
        if (!initialized || !inGrid)
        {
            initialized = true;
            previousState = currentState;
            previousDirection = direction;
        }

        // Inactive cells only store the values, and OnEnable applies them later.
        if (gameObject.activeSelf)
        {
            UpdateAnimatorState();
        }
    }

    /// <summary>
    /// Fetches the Animator if it is not yet cached.
    /// </summary>
    private void UpdateAnimatorState()
    {
        if (!animator)
        {
            animator = GetComponent<Animator>();
        }

        // Enums are passed as their integer values, so the Animator's conditions depend on the
        // enum numbering.
        animator.SetInteger("State", (int)currentState);
        animator.SetBool("IsValid", valid);
        animator.SetInteger("Direction", (int)direction);
    }

    private void OnTargetValidChange(TargetOverlayBase parent, bool aValid)
    {
        if (parent == targetParent)
        {
            // Only stored here. Update pushes it to the Animator on the next frame.
            valid = aValid;
        }
    }
}
