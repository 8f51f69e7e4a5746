/*
 * Shared base for grid cells: it holds coordinates, the cell's State, and references to its grid
 * view and the in-game battle view. Initialize must run first; it starts the cell at FOG and
 * fetches the battle view from the InGame screen. The Set methods here only record State;
 * subclasses override them to change visuals and then call base.
 */
using UnityEngine;
using UnityEngine.UI;

using ToolkitUI.ScreenManagement;

public class GridCellViewBase : MonoBehaviour
{
    #region Component References
    [SerializeField] protected SpriteRenderer peg        = null;
    [SerializeField] protected Image          pegImage   = null;
    protected                  InGameGridView gridView   = null;
    protected                  InGameBattleView battleView = null;
    #endregion

    #region Editor Properties
    [SerializeField] protected TargetOverlayCell m_TargetIcon      = null;
    [SerializeField] protected GameObject mine        = null;
    #endregion

    #region Accessors
    public int X { get; private set; }

    public int Y { get; private set; }

    /// <summary>
    /// The private setter means State changes only through Initialize and the Set methods.
    /// </summary>
    public ECellState State { get; private set; }
    #endregion


    #region API methods
    public virtual void Initialize( int x, int y, InGameGridView view )
    {
        X = x;
        Y = y;
        State = ECellState.FOG;
        gridView = view;
        battleView = MonoSingleton<ScreenManager>.Instance.GetScreen<InGameScreen>( EScreen.InGame ).Battle;
    }

    public virtual void SetFog()
    {
        State = ECellState.FOG;
    }

    public virtual void SetHit()
    {
        State = ECellState.HIT;
    }

    public virtual void SetMiss()
    {
        State = ECellState.WATER;
    }

    public virtual void SetRevealed()
    {
        State = ECellState.REVEALED;
    }

    public virtual void SetMined( bool value )
    {
        // Passing false leaves State unchanged; only true records MINED.
        if( value)
            State = ECellState.MINED;
    }
    #endregion
}
