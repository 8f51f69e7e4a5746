/*
 * An overlay shaped by a ShipActionEffectZone. Init makes one cell for each row and column offset
 * within the zone's ranges, except IreleventCells, and sets each cell's animation from the zone's
 * kind. During a drag, both indices follow the finger. When the zone is MustBeComplete, the anchor
 * is clamped so the whole shape stays on the 10×10 grid, and the clamp bounds are recomputed on
 * every rotation. After each move, IsValid checks the anchor cell against the zone's peg and mine
 * flags, and a validity event is broadcast whenever the result changes.
 */
using System.Linq;
using ToolkitEvent;
using UnityEngine;

public class TargetOverlayPattern : TargetOverlayBase
{
    /// <summary>
    /// Minimum (x) and maximum (y) anchor column allowed; verticalIndexClamp does the same for
    /// rows. Both are set only for MustBeComplete zones.
    /// </summary>
    private Vector2 horizontalIndexClamp;
    private Vector2 verticalIndexClamp;

    public override void Init(Vector2 spawnCoord, EDirection aDirection, ShipActionEffectZone zone)
    {
        currentXGridIndex = (int)spawnCoord.x;
        currentYGridIndex = (int)spawnCoord.y;

        // Must come before IsValid below, which reads battleView set by base.Init.
        base.Init(spawnCoord, aDirection, zone);

        TargetOverlayCell cell = InstantiateCell(new Vector2(currentXGridIndex, currentYGridIndex));
        SetTargetStateByEffectZone(cell, zone, new Vector2(0, 0));

        direction = aDirection;

        // Rows run from 0 down to VerticalRange.x and then from 1 up to VerticalRange.y. Within
        // each row, negative columns are visited first and then 0 to HorizontalRange.y; row 0
        // starts at column 1, as the anchor cell is already made.
        for (int i = 0; i >= zone.VerticalRange.x; i--)
        {
            // Negative column offsets exist only when HorizontalRange.x is below zero.
            if (zone.HorizontalRange.x < 0)
            {
                for (int j = -1; j >= zone.HorizontalRange.x; j--)
                {
                    // IreleventCells is checked with (column, row) offsets, while
                    // SetTargetStateByEffectZone is given (row, column).
                    if (!zone.IreleventCells.Contains(new Vector2(j, i)))
                    {
                        // The cell goes to grid column X plus j and row Y plus i. For example, an
                        // anchor at (4,5) with j of -1 puts the cell at (3,5).
                        cell = InstantiateCell(new Vector2(currentXGridIndex + j, currentYGridIndex + i));
                        SetTargetStateByEffectZone(cell, zone, new Vector2(i, j));
                    }
                }
            }
            
            // For example, with both ranges at (-1,1), row 0 adds columns -1 and 1, and rows -1
            // and 1 each add -1, 0 and 1, giving nine cells with the anchor.
            for (int k = i == 0 ? 1 : 0; k <= zone.HorizontalRange.y; k++)
            {
                if (!zone.IreleventCells.Contains(new Vector2(k, i)))
                {
                    cell = InstantiateCell(new Vector2(currentXGridIndex + k, currentYGridIndex + i));
                    SetTargetStateByEffectZone(cell, zone, new Vector2(i, k));
                }
            }
        }

        // Upper rows
        if (zone.VerticalRange.y > 0)
        {
            for (int i = 1; i <= zone.VerticalRange.y; i++)
            {
                if (zone.HorizontalRange.x < 0)
                {
                    for (int j = -1; j >= zone.HorizontalRange.x; j--)
                    {
                        if (!zone.IreleventCells.Contains(new Vector2(j, i)))
                        {
                            cell = InstantiateCell(new Vector2(currentXGridIndex + j, currentYGridIndex + i));
                            SetTargetStateByEffectZone(cell, zone, new Vector2(i, j));
                        }
                    }
                }

                // Rows above 0 start at column 0, since only row 0 holds the anchor.
                for (int j = 0; j <= zone.HorizontalRange.y; j++)
                {
                    if (!zone.IreleventCells.Contains(new Vector2(j, i)))
                    {
                        cell = InstantiateCell(new Vector2(currentXGridIndex + j, currentYGridIndex + i));
                        SetTargetStateByEffectZone(cell, zone, new Vector2(i, j));
                    }
                }
            }
        }

        // If the anchor cell breaks the zone's rules, the anchor moves to the grid's first empty
        // cell. The clamp below can still shift it from there.
        if (!IsValid())
        {
            Vector2 validCoord = battleView.EnemyGrid.GetFirstEmptyCellPosition();
            currentXGridIndex = (int)validCoord.x;
            currentYGridIndex = (int)validCoord.y;
        }

        if (zone.MustBeComplete)
        {
            // For example, a HorizontalRange of (-1,2) allows columns 1 to 7. The leftmost cell
            // can then reach column 0 and the rightmost column 9, and never go past them.
            horizontalIndexClamp = new Vector2(Mathf.Abs(zone.HorizontalRange.x), 9 - zone.HorizontalRange.y);
            verticalIndexClamp = new Vector2(Mathf.Abs(zone.VerticalRange.x), 9 - zone.VerticalRange.y);
            ClampToGridBorders();
        }

        SnapToGrid();
    }

    /// <summary>
    /// Only the anchor cell is checked; the other cells of the shape are not.
    /// </summary>
    private bool IsValid()
    {
        GridCellViewBase cell = battleView.EnemyGrid.GetCell(new Vector2(currentXGridIndex, currentYGridIndex));

        if ((zone.NoWhitePeg && cell.State == ECellState.WATER) || (zone.NoRedPeg && cell.State == ECellState.HIT)
                 || (zone.NoMine && cell.State == ECellState.MINED))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ignored during a drag, when FollowFinger owns the indices.
    /// </summary>
    public override void ForceMoveTarget(Vector2 pos)
    {
        if (!isDragging)
        {
            currentXGridIndex = (int)pos.x;
            currentYGridIndex = (int)pos.y;
            MoveTarget();
        }
    }

    /// <summary>
    /// Clamps, snaps, then updates invalid and dispatches OnTargetValidChange only when the result
    /// changes.
    /// </summary>
    private void MoveTarget()
    {
        if (zone.MustBeComplete)
        {
            ClampToGridBorders();
        }

        SnapToGrid();

        if (!IsValid())
        {
            if (!invalid)
            {
                invalid = true;

                EventManager.Instance.DispatchAsync(EGlobalEvent.OnTargetValidChange, this, false);
                return;
            }
        }
        else if (invalid)
        {
            invalid = false;
            EventManager.Instance.DispatchAsync(EGlobalEvent.OnTargetValidChange, this, true);
        }
    }

    protected override void FollowFinger()
    {
        base.FollowFinger();
        // Same lookup as the path overlay: the first X position not left of the finger, or the
        // last one. Rows are chosen by the first Y position not above the finger.
        currentXGridIndex = PlacementGridManager.Instance.GridXPositions.IndexOf(
                    PlacementGridManager.Instance.GridXPositions.SkipWhile(x => x < fingerPos.x).Take(1).DefaultIfEmpty(PlacementGridManager.Instance.GridXPositions.Last()).Last());
        currentYGridIndex = PlacementGridManager.Instance.GridYPositions.IndexOf(
                     PlacementGridManager.Instance.GridYPositions.SkipWhile(y => y > fingerPos.y).Take(1).DefaultIfEmpty(PlacementGridManager.Instance.GridYPositions.Last()).Last());

        MoveTarget();
    }

    private void ClampToGridBorders()
    {
        // Mathf.Clamp works on floats, so the result is cast back to a whole index.
        currentXGridIndex = (int)Mathf.Clamp(currentXGridIndex, horizontalIndexClamp.x, horizontalIndexClamp.y);
        currentYGridIndex = (int)Mathf.Clamp(currentYGridIndex, verticalIndexClamp.x, verticalIndexClamp.y);
    }

    /// <summary>
    /// Each quarter turn maps column offsets onto rows, so the clamp bounds swap between ranges and
    /// ends. For example, turning to DOWN with HorizontalRange (0,2) and VerticalRange (0,0) allows
    /// columns 0 to 9 and rows 0 to 7.
    /// </summary>
    protected override void Rotate()
    {
        switch (direction)
        {
            case EDirection.RIGHT:
                direction = EDirection.DOWN;

                if (zone.MustBeComplete)
                {
                    horizontalIndexClamp = new Vector2(Mathf.Abs(zone.VerticalRange.y), 9 - Mathf.Abs(zone.VerticalRange.x));
                    verticalIndexClamp = new Vector2(Mathf.Abs(zone.HorizontalRange.x), 9 - Mathf.Abs(zone.HorizontalRange.y));
                }
                break;
            case EDirection.DOWN:
                direction = EDirection.LEFT;

                if (zone.MustBeComplete)
                {
                    horizontalIndexClamp = new Vector2(Mathf.Abs(zone.HorizontalRange.y), 9 - Mathf.Abs(zone.HorizontalRange.x));
                    verticalIndexClamp = new Vector2(Mathf.Abs(zone.VerticalRange.y), 9 - Mathf.Abs(zone.VerticalRange.x));
                }
                break;
            case EDirection.LEFT:
                direction = EDirection.UP;

                if (zone.MustBeComplete)
                {
                    horizontalIndexClamp = new Vector2(Mathf.Abs(zone.VerticalRange.x), 9 - Mathf.Abs(zone.VerticalRange.y));
                    verticalIndexClamp = new Vector2(Mathf.Abs(zone.HorizontalRange.y), 9 - Mathf.Abs(zone.HorizontalRange.x));
                }
                break;
            case EDirection.UP:
                direction = EDirection.RIGHT;

                if (zone.MustBeComplete)
                {
                    horizontalIndexClamp = new Vector2(Mathf.Abs(zone.HorizontalRange.x), 9 - Mathf.Abs(zone.HorizontalRange.y));
                    verticalIndexClamp = new Vector2(Mathf.Abs(zone.VerticalRange.x), 9 - Mathf.Abs(zone.VerticalRange.y));
                }
                break;
        }

        if (zone.MustBeComplete)
        {
            // Clamps with the new bounds before the base method snaps to the indices.
            ClampToGridBorders();
        }

        base.Rotate();

        EventManager.Instance.Dispatch(EGlobalEvent.OnTargetOverlayChange, this, false);
    }

    /// <summary>
    /// pos is (row offset, column offset). A mine zone gets a 3×3 ripple: the middle cell, sides
    /// and corners each face a set direction, and offsets outside that square get no state at all.
    /// A random zone shows Unknowned on every cell when MustBeComplete; otherwise the anchor is
    /// Static and the rest are Unknowned. Any other zone is Static throughout.
    /// </summary>
    private void SetTargetStateByEffectZone(TargetOverlayCell cell, ShipActionEffectZone zone, Vector2 pos)
    {
        if (zone.IsMine)
        {
            // Row offset -1 with column offset 1.
            if (pos.x == -1 && pos.y == 1)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleCorner, true, EDirection.RIGHT);
            }
            else if (pos.x == 0 && pos.y == 1)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleSide, true, EDirection.DOWN);
            }
            else if (pos.x == 1 && pos.y == 1)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleCorner, true, EDirection.DOWN);
            }
            else if (pos.x == -1 && pos.y == 0)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleSide, true, EDirection.RIGHT);
            }
            else if (pos.x == 0 && pos.y == 0)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleMiddle, true, EDirection.RIGHT);
            }
            else if (pos.x == 1 && pos.y == 0)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleSide, true, EDirection.LEFT);
            }
            else if (pos.x == -1 && pos.y == -1)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleCorner, true, EDirection.UP);
            }
            else if (pos.x == 0 && pos.y == -1)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleSide, true, EDirection.UP);
            }
            else if (pos.x == 1 && pos.y == -1)
            {
                cell.SetAnimatorState(ETargetIndicatorState.RippleCorner, true, EDirection.LEFT);
            }
        }
        else if(zone.IsRandom)
        {
            if (zone.MustBeComplete)
            {
                cell.SetAnimatorState(ETargetIndicatorState.Unknowned, true, EDirection.DOWN);
            }
            else
            {
                if (pos.x == 0 && pos.y == 0)
                {
                    cell.SetAnimatorState(ETargetIndicatorState.Static, true, EDirection.RIGHT);
                }
                else
                {
                    cell.SetAnimatorState(ETargetIndicatorState.Unknowned, true, EDirection.DOWN);
                }
            }
        } 
        else
        {
            cell.SetAnimatorState(ETargetIndicatorState.Static, true, EDirection.RIGHT);
        }
    }
}
