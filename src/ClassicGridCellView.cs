/*
 * Button-based cell for classic mode, where each turn allows one shot. A click on a FOG cell
 * during this player's ReadyToFire turn shows the target icon, dispatches OnClassicCellSelected
 * and sends a ShootAtGridCell message carrying the cell's coordinates. Every cell listens for that
 * event and sets hasFiredDuringTurn, so after one selection the other live cells ignore clicks.
 * OnEnable clears the flag again.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ToolkitEvent; using ToolkitUI.ScreenManagement;

public class ClassicGridCellView : GridCellViewBase
{
    #region Component References
    [SerializeField] private Button m_Button = null;
    #endregion

    #region Member Variables
    /// <summary>
    /// Set by the OnClassicCellSelected event, not by the click itself, and reset only in OnEnable.
    /// </summary>
    private bool   hasFiredDuringTurn;
    #endregion

    #region Mono Behaviour Functions
    private void Start()
    {
        this.m_TargetIcon.gameObject.SetActive( false );

        EventManager.Instance.AddListener( EGlobalEvent.OnClassicCellSelected, OnClassicCellSelectedReceived );

        m_Button.onClick.AddListener
        (
            () =>
            {
                // The turn value is compared with PlayerId plus one; for example, PlayerId 0 may
                // fire only when PlayerTurn holds 1.
                if( !hasFiredDuringTurn && State == ECellState.FOG && GameManager.Instance.PlayerId + 1 == (byte)GameManager.Instance.Battle.PlayerTurn.Value
                    && GameManager.Instance.Battle.TurnState == ETurnState.ReadyToFire )
                {
                    this.m_TargetIcon.gameObject.SetActive( true );
                    this.m_TargetIcon.SetAnimatorState( ETargetIndicatorState.Static, true, EDirection.LEFT );

                    // Dispatch selected event through the UI.
                    EventManager.Instance.DispatchAsync( EGlobalEvent.OnClassicCellSelected );

                    // Send the message
                    PlayLinkManager.Instance.SendPlayLinkMessage( PlayLinkMessageType.ShootAtGridCell,

                    new PlayLinkMessageShootAtGridCell()
                    {
                        X = X,
                        Y = Y
                    } );
                }
            });
    }

    private void OnDestroy()
    {
        // Unsubscribes so the event manager never calls back into a destroyed cell.
        EventManager.Instance.RemoveListener( EGlobalEvent.OnClassicCellSelected, OnClassicCellSelectedReceived );
    }

    private void OnEnable()
    {
        // Trigger when re-activated
        this.hasFiredDuringTurn = false;
    }

    /// <summary>
    /// Hides the target icon so a re-enabled cell does not show an old selection.
    /// </summary>
    private void OnDisable()
    {
        this.m_TargetIcon.gameObject.SetActive( false );
    }
    #endregion


    #region API methods
    public override void Initialize( int x, int y, InGameGridView view )
    {
        base.Initialize( x, y, view );
    }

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

    /// <summary>
    /// Every subscribed cell receives this event, so one selection blocks clicks on all of them.
    /// </summary>
    private void OnClassicCellSelectedReceived()
    {
        hasFiredDuringTurn = true;
    }
    #endregion
}
