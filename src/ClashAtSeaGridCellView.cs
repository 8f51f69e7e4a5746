/*
 * Drives one toggle-based cell of the battle grid: it turns toggle changes into ability or shot
 * targets and shows the cell's peg, mine, target icon and torpedo arrow. Start needs Initialize to
 * have run first, because SetMineResource reads the battleView and gridView that Initialize
 * stores. OnValueChanged splits on game mode: ClashAtSea depends on the battle view's current
 * action and its targeting type, while other modes depend on whether the classic shot was already
 * fired. A cell that passes ValidateTarget is registered with battleView.ActiveCells and shows its
 * target icon; any other outcome ends in ResetToggle. m_Mandatory keeps the mandatory indicator
 * alive across resets.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ToolkitEvent; using ToolkitUI.ScreenManagement;

public class ClashAtSeaGridCellView : GridCellViewBase
{
    #region Component References
    /// <summary>
    /// Its isOn value feeds OnValueChanged, and the same Toggle instance is what gets registered
    /// with and unregistered from battleView.ActiveCells.
    /// </summary>
    [SerializeField] private Toggle m_Toggle     = null;
    /// <summary>
    /// Hidden in Start and shown again only through SetTorpedoArrow.
    /// </summary>
    [SerializeField] private TargetOverlayCell m_TorpedoArrow = null;
    #endregion

    #region Member Variables
    /// <summary>
    /// Last toggle value OnValueChanged acted on; an event that repeats it is ignored.
    /// </summary>
    private bool m_PreviousValue;
    /// <summary>
    /// Set by SetMandatory and cleared only by RemoveMandatory; while it is true, ResetToggle puts
    /// the mandatory icon back.
    /// </summary>
    private bool m_Mandatory;
    #endregion


    #region Accessors
    public bool IsOn { get { return m_Toggle.isOn; } }
    #endregion


    #region Mono Behaviour Functions
    private void Start()
    {
        SetMineResource();
        m_TorpedoArrow.gameObject.SetActive( false );
        m_TargetIcon  .gameObject.SetActive( false );
        m_Toggle.onValueChanged.AddListener( OnValueChanged );
	}

    /// <summary>
    /// For resolved cells whose peg has been hidden, this reapplies the peg; the activeSelf check
    /// means it acts once and then waits until the peg is hidden again.
    /// </summary>
    private void Update()
    {
        if( State == ECellState.WATER || State == ECellState.HIT )
        {
            if( !peg.gameObject.activeSelf )
            {
                if( State == ECellState.WATER )
                    SetMiss();
                else if( State == ECellState.HIT )
                    SetHit();
            }
        }
    }
    #endregion


    #region API methods
    public override void Initialize( int x, int y, InGameGridView view )
    {
        base.Initialize( x, y, view );
    }

    /// <summary>
    /// Hides both peg and mine before the state returns to FOG, so a reused cell shows no leftover
    /// marks.
    /// </summary>
    public override void SetFog()
    {
        peg.gameObject.SetActive( false );
        mine.gameObject.SetActive( false );
        base.SetFog();
    }
    
    /// <summary>
    /// Peg colours encode the result: red for hit, white for miss, green for revealed; each then
    /// records the state in the base class.
    /// </summary>
    public override void SetHit()
    {
        peg.gameObject.SetActive( true );
        pegImage.color = Color.red;
        base.SetHit();
    }

    public override void SetMiss()
    {
        peg.gameObject.SetActive( true );
        pegImage.color = Color.white;
        base.SetMiss();
    }

    public override void SetRevealed()
    {
        peg.gameObject.SetActive( true );
        pegImage.color = Color.green;
        base.SetRevealed();
    }

    /// <summary>
    /// direction is only used when showing the arrow; hiding ignores it.
    /// </summary>
    public void SetTorpedoArrow( bool visible, EDirection direction = EDirection.RIGHT )
    {
        if( visible )
        {
            m_TorpedoArrow.gameObject.SetActive( true );
            m_TorpedoArrow.SetAnimatorState( ETargetIndicatorState.DirectionArrow, true, direction );
        }
        else
            m_TorpedoArrow.gameObject.SetActive( false );
    }

    /// <summary>
    /// Clears this cell's selection: hides the target icon and unregisters the toggle from the
    /// active cells. Mandatory cells then get their mandatory icon back, so a reset never loses
    /// that marker.
    /// </summary>
    public void ResetToggle()
    {
        m_TargetIcon.gameObject.SetActive( false );
        battleView.ActiveCells.UnregisterToggle( m_Toggle, false );

        if( m_Mandatory )
            SetMandatory();
    }
    #endregion


    #region Helper methods
    /// <summary>
    /// Runs on every toggle change and ends either by registering this cell as a target (early
    /// return) or by falling through to ResetToggle.
    /// </summary>
    private void OnValueChanged( bool isOn )
    {
        if( m_PreviousValue == isOn )
            return;

        // ClashAtSea uses ability targeting; any other mode uses the one-shot-per-turn classic
        // rule.
        if( GameManager.Instance.Battle.GameMode == EGameMode.ClashAtSea )
        {
            // We're using abilities.
            if( battleView.CurrentAction != null && 
                battleView.CurrentAction.Available && 
                battleView.CurrentAction.EnoughRessources && 
                battleView.CurrentAction.Action.TargetingType == ETargetingType.Toggle ) // Toggle only matters for clash at sea
            {
                // Handle the mandatory targets, when clicking on an unselected cell, unselect all and reselect
                if( battleView.areMandatoryTargets && !m_Mandatory )
                {
                    // With mandatory targets active, selecting a non-mandatory cell is undone at
                    // once; recording isOn stops the same value from being handled twice.
                    ResetToggle();
                    m_PreviousValue = isOn;
                    return;
                }

                // Move the single target highlight image relative to the selected cell, if there is only one targetable cell.
                if( isOn )
                    battleView.MoveSingleTargetAbilityToggle();

                m_PreviousValue = isOn;

                // Either the local player's id matches the current turn and the game is not
                // Remote, or it does not match and the game is Remote.
                if( GameManager.Instance.PlayerTurnId == GameManager.Instance.Battle.PlayerTurn.Value && GameManager.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote ||
                    GameManager.Instance.PlayerTurnId != GameManager.Instance.Battle.PlayerTurn.Value && GameManager.Instance.Battle.NetworkState.Value == ENetworkGameState.Remote )
                {
                    // Register only cells with an ability, and if there is an action.
                    if( battleView.CurrentAction != null && isOn && ValidateTarget() && battleView.ActiveCells.RegisterToggle( m_Toggle ))
                    {
                        // A successful registration shows the static target icon and returns
                        // early, so it skips the ResetToggle at the end.
                        m_TargetIcon.gameObject.SetActive( true );
                        m_TargetIcon.SetAnimatorState( ETargetIndicatorState.Static, true, EDirection.RIGHT );
                        return;
                    }
                }
            }
            else if( battleView.CurrentAction != null && battleView.CurrentAction.Available && battleView.CurrentAction.EnoughRessources )
            {
                // Single and Path targeting do not register toggles; they only move the overlay to
                // this cell's coordinates, after which control still reaches ResetToggle and
                // m_PreviousValue keeps its old value.
                if( battleView.CurrentAction.Action.TargetingType == ETargetingType.Single || 
                    battleView.CurrentAction.Action.TargetingType == ETargetingType.Path )
                {
                    // Move a single targeting to toggled cell
                    battleView.ForceMoveTargetOverlay( new Vector2( X, Y ) );
                }
            }
        }
        else
        {
            // In non-ClashAtSea modes selection is allowed only until the classic shot for this
            // turn is fired.
            if( !battleView.ClassicHasFiredThisTurn )
            {
                // Move the single target highlight image relative to the selected cell, if there is only one targetable cell.
                if( isOn )
                    battleView.MoveSingleTargetAbilityToggle();

                m_PreviousValue = isOn;

                if( GameManager.Instance.PlayerTurnId == GameManager.Instance.Battle.PlayerTurn.Value && GameManager.Instance.Battle.NetworkState.Value != ENetworkGameState.Remote ||
                    GameManager.Instance.PlayerTurnId != GameManager.Instance.Battle.PlayerTurn.Value && GameManager.Instance.Battle.NetworkState.Value == ENetworkGameState.Remote )
                {
                    // Register only cells with an ability, and if there is an action.
                    if( ValidateTarget() && battleView.ActiveCells.RegisterToggle( m_Toggle ) )
                    {
                        m_TargetIcon.gameObject.SetActive( true );
                        m_TargetIcon.SetAnimatorState( ETargetIndicatorState.Static, true, EDirection.RIGHT );
                        return;
                    }
                }
            }
        }

        // Reached when the toggle was turned off, the turn check failed, the target was invalid,
        // registration was refused, or no usable action exists.
        ResetToggle();
    }

    /// <summary>
    /// Only unresolved cells qualify: HIT and WATER never pass. In ClashAtSea a White action
    /// accepts only FOG, while other colours also accept REVEALED and MINED. The ClashAtSea branch
    /// reads battleView.CurrentAction.Action, so it needs a current action; the classic branch does
    /// not.
    /// </summary>
    private bool ValidateTarget()
    {
        if( GameManager.Instance.Battle.GameMode == EGameMode.ClashAtSea )
        {
            if( battleView.CurrentAction.Action.ActionColorType == EActionColorType.White )
                return State == ECellState.FOG;
            else
                return State == ECellState.FOG || State == ECellState.REVEALED || State == ECellState.MINED;
        }
        else
        {
            return State == ECellState.FOG || State == ECellState.REVEALED || State == ECellState.MINED;
        }
    }

    /// <summary>
    /// SetMined(false) hides the mine but leaves State unchanged, because the base class only
    /// changes State for true.
    /// </summary>
    public override void SetMined( bool value )
    {
        mine.SetActive( value );
        base.SetMined( value );
    }

    public void SetToggleInteractivity( bool interactable )
    {
        m_Toggle.interactable = interactable;
    }

    /// <summary>
    /// Chooses the mine sprite from the skin of the player who owns this grid; SkinIndex indexes
    /// FleetSkins directly, so it must be within that array.
    /// </summary>
    private void SetMineResource()
    {
        int playerSkinIdx = battleView.GetPlayerViewById( gridView.PlayerId ).Player.Fleet.SkinIndex;
        FleetData fleetData = battleView.GetPlayerViewById( gridView.PlayerId ).Player.FleetData;

        mine.GetComponent<Image>().sprite = fleetData.SkinData.FleetSkins[playerSkinIdx].MineGridImage;
    }

    /// <summary>
    /// Marks the cell mandatory and switches the target icon to its Mandatory animation.
    /// </summary>
    public void SetMandatory()
    {
        m_Mandatory = true;
        m_TargetIcon.gameObject.SetActive( true );
        m_TargetIcon.SetAnimatorState( ETargetIndicatorState.Mandatory, true, EDirection.RIGHT );
    }

    public void RemoveMandatory()
    {
        // Clearing the flag first stops the following ResetToggle from showing the mandatory icon
        // again.
        m_Mandatory = false;
        ResetToggle();
    }
    #endregion
}
