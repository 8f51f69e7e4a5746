/*
 * Placement-grid anchor that tracks which ship anchors overlap it through 2D trigger events and
 * shows a valid or invalid indicator. collidingAnchors holds the distinct ShipAnchors inside the
 * trigger: one means Used and Valid, more than one means Invalid, and zero clears Used and hides
 * the indicator. The OnPlacementShipDisabled event removes a ship's anchor through the same path a
 * trigger exit uses. In campaign play, a visible mine or peg makes the cell unavailable, and
 * LateUpdate turns a Valid indicator into Invalid.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolkitEvent;

public class GridAnchor : MonoBehaviour
{
    #region Members
    /// <summary>
    /// Becomes true when the first ship anchor enters and false when the last one leaves; it can
    /// also be set from outside.
    /// </summary>
    private bool used = false;
    /// <summary>
    /// True while more than one ship anchor overlaps this cell.
    /// </summary>
    private bool invalid = false;
    [SerializeField] private Vector2 coordinates;
    private BoxCollider2D collider;

    [SerializeField] private TargetOverlayCell targetIndicator;

    [SerializeField] private GameObject mine;
    [SerializeField] private SpriteRenderer peg;
    [SerializeField] private Image pegImage;

    /// <summary>
    /// Last state passed to SetIndicatorState; LateUpdate reads it.
    /// </summary>
    private EIndicatorState currentState;
    /// <summary>
    /// Holds each overlapping ShipAnchor once, so a repeated enter for the same anchor does not
    /// raise the count.
    /// </summary>
    private System.Collections.Generic.List<ShipAnchor> collidingAnchors = new System.Collections.Generic.List<ShipAnchor>();
    #endregion

    #region Accessors
    public bool Used { get => used; set => used = value; }
    public bool Invalid { get => invalid; }

    /// <summary>
    /// A visible mine or peg means this campaign cell is already taken.
    /// </summary>
    public bool CampaignUnavailable { get => this.mine.activeSelf || peg.gameObject.activeSelf; }

    public Vector2 Coordinates { get => coordinates; }
    #endregion


    #region Mono Behaviour
    private void Awake()
    {
        // The collider is cached here, so SetCollider only works after Awake.
        collider = GetComponent<BoxCollider2D>();
        SetIndicatorState(EIndicatorState.Invisible);
    }

    void Start()
    {
        MonoSingleton<EventManager>.Instance.AddListener<ShipGridImage>( EGlobalEvent.OnPlacementShipDisabled, OnPlacementShipDisabledReceived );
    }

    private void OnDestroy()
    {
        MonoSingleton<EventManager>.Instance.RemoveListener<ShipGridImage>( EGlobalEvent.OnPlacementShipDisabled, OnPlacementShipDisabledReceived );
    }

    private void LateUpdate()
    {
        // Changes only the indicator; the invalid flag stays as it is.
        if( this.currentState == EIndicatorState.Valid && this.CampaignUnavailable )
           this.SetIndicatorState( EIndicatorState.Invalid );
    }
    #endregion


    #region API methods
    public void SetCoordinates(int x, int y)
    {
        coordinates.x = x;
        coordinates.y = y;
    }

    public void SetIndicatorState(EIndicatorState state)
    {
        this.currentState = state;
        // States other than these three update currentState but change no visuals.
        switch (state)
        {
            case EIndicatorState.Invisible:
                this.targetIndicator.gameObject.SetActive( false );
                break;
            case EIndicatorState.Valid:
                this.targetIndicator.gameObject.SetActive( true );
                this.targetIndicator.SetAnimatorState( ETargetIndicatorState.Static, true, EDirection.RIGHT );
                break;
            case EIndicatorState.Invalid:
                this.targetIndicator.gameObject.SetActive( true );
                this.targetIndicator.SetAnimatorState( ETargetIndicatorState.Static, false, EDirection.RIGHT );
                break;
        }
    }

    public void SetCollider(bool active)
    {
        collider.enabled = active;
    }

    /// <summary>
    /// Only MINED, HIT and WATER change visuals, and nothing is ever hidden here.
    /// </summary>
    public void SetCampaignCellState( ECellState state )
    {
        switch( state )
        {
            case ECellState.MINED:
                {
                    mine.SetActive( true );
                    break;
                }
            case ECellState.HIT:
                {
                    peg.gameObject.SetActive( true );
                    pegImage.color = Color.red;
                    break;
                }
            case ECellState.WATER:
                {
                    peg.gameObject.SetActive( true );
                    pegImage.color = Color.white;
                    break;
                }
        }
    }

    private void SetMineResource()
    {
        // Always reads player view 0, not a grid-specific player.
        Player player = GameManager.Instance.BattleView.GetPlayerViewById( 0 ).Player;
        int playerSkinIdx = player.Fleet.SkinIndex;
        FleetData fleetData = player.FleetData;

        mine.GetComponent<Image>().sprite = fleetData.SkinData.FleetSkins[playerSkinIdx].MineGridImage;
    }
    #endregion


    #region Helper methods
    /// <summary>
    /// Example: a first ship enters, count 1, Used and Valid; a second enters, count 2, Invalid;
    /// when one leaves, UpdateAnchorState brings it back to Valid.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        ShipAnchor otherShipAnchor = collision.GetComponent<ShipAnchor>();
        if (otherShipAnchor)
        {
            // New anchor added to the collided index
            if (!collidingAnchors.Contains(otherShipAnchor))
                collidingAnchors.Add(otherShipAnchor);

            if (collidingAnchors.Count == 1)
            {
                this.used = true;
                SetIndicatorState(EIndicatorState.Valid);
            }
            else if (collidingAnchors.Count > 1)
            {
                this.invalid = true;
                SetIndicatorState(EIndicatorState.Invalid);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        ShipAnchor otherShipAnchor = collision.GetComponent<ShipAnchor>();

        if (otherShipAnchor)
            RemoveCollidingShipAnchor(otherShipAnchor);
    }

    private void RemoveCollidingShipAnchor(ShipAnchor anchor)
    {
        // Anchors that are not tracked are ignored, so the state is recomputed only on a real
        // change.
        if (collidingAnchors.Contains(anchor))
        {
            collidingAnchors.Remove(anchor);
            UpdateAnchorState();
        }
    }

    private void UpdateAnchorState()
    {
        if (collidingAnchors.Count == 1)
        {
            this.invalid = false;
            SetIndicatorState(EIndicatorState.Valid);
        }
        else if (collidingAnchors.Count > 1)
        {
            this.invalid = true;
            SetIndicatorState(EIndicatorState.Invalid);
        }
        else
        {
            // The empty case clears Used; invalid needs no reset here, because removals happen one
            // at a time and always pass through count 1, which clears it.
            this.used = false;
            SetIndicatorState( EIndicatorState.Invisible );
        }
    }

    /// <summary>
    /// Takes the disabled ship's child anchor out of the overlap list through the same path as a
    /// trigger exit; the count check skips the lookup when nothing overlaps.
    /// </summary>
    private void OnPlacementShipDisabledReceived( ShipGridImage ship )
    {
        if( collidingAnchors.Count > 0 )
        {
            ShipAnchor anchor = ship.GetComponentInChildren<ShipAnchor>();

            if( collidingAnchors.Contains( anchor ) )
                RemoveCollidingShipAnchor( anchor );
        }
    }
    #endregion
}
