/*
 * An overlay made of ten cells laid along one row or column of the enemy grid. While dragging,
 * only the index across the line follows the finger: the row when horizontal, the column when
 * vertical. Each tap or Init rotation turns it a quarter turn clockwise and jumps the anchor to a
 * corner, (0,0) or (9,9). Every frame, Validate asks the battle view whether all paths overlap and
 * broadcasts only changes in validity.
 */
using System.Linq;
using ToolkitEvent;
using UnityEngine;

public class TargetOverlayPath : TargetOverlayBase
{
    public override void Init(Vector2 spawnCoord, EDirection aDirection, ShipActionEffectZone aZone)
    {
        currentState = ETargetIndicatorState.IndicationArrow;
        currentXGridIndex = (int)spawnCoord.x;
        currentYGridIndex = (int)spawnCoord.y;
        // The anchor cell is made before base.Init, which is possible because InstantiateCell does
        // not use battleView.
        TargetOverlayCell cell = InstantiateCell(new Vector2(currentXGridIndex, currentYGridIndex));
        cell.SetAnimatorState(currentState, true, EDirection.RIGHT);

        base.Init(spawnCoord, aDirection, aZone);

        direction = aDirection;

        // Nine more cells are made at grid columns 1 to 9 of row 0, whatever spawnCoord is; with
        // the anchor at column 0, they form a full ten-cell row.
        for (int i = 1; i < 10; i++)
        {
            cell = InstantiateCell(new Vector2(i, 0));
            cell.SetAnimatorState(currentState, true, EDirection.RIGHT);
        }

        // Rotate advances the direction one step past aDirection. For example, an aDirection of UP
        // ends as RIGHT with the anchor at (0,0).
        Rotate();
    }

    protected override void Update()
    {
        base.Update();
        Validate();
    }

    /// <summary>
    /// Only the index across the line moves. The index along the line stays at the corner that
    /// Rotate chose.
    /// </summary>
    public override void ForceMoveTarget(Vector2 pos)
    {
        if (!isDragging)
        {
            if (direction == EDirection.LEFT || direction == EDirection.RIGHT)
            {
                currentYGridIndex = (int)pos.y;
            }
            else
            {
                currentXGridIndex = (int)pos.x;
            }
            SnapToGrid();
        }
    }

    protected override void FollowFinger()
    {
        base.FollowFinger();
        // Scans the row positions from the start, skipping entries above the finger, and takes the
        // first one that is not, falling back to the last entry. For example, with positions 300,
        // 225 and 150 and the finger at y 200, row 2 is chosen; at y 100, every entry is skipped
        // and the last row is used.
        if (direction == EDirection.LEFT || direction == EDirection.RIGHT)
        {
            currentYGridIndex = PlacementGridManager.Instance.GridYPositions.IndexOf(
                PlacementGridManager.Instance.GridYPositions.SkipWhile(y => y > fingerPos.y).Take(1).DefaultIfEmpty(PlacementGridManager.Instance.GridYPositions.Last()).Last());
        }
        else
        {
            currentXGridIndex = PlacementGridManager.Instance.GridXPositions.IndexOf(
                PlacementGridManager.Instance.GridXPositions.SkipWhile(x => x < fingerPos.x).Take(1).DefaultIfEmpty(PlacementGridManager.Instance.GridXPositions.Last()).Last());
        }
        SnapToGrid();
    }

    /// <summary>
    /// Reports changes only: an event is dispatched when invalid flips, and not on frames where it
    /// stays the same.
    /// </summary>
    private void Validate()
    {
        if (battleView.AllPathsOverlap())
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

    /// <summary>
    /// Turns one step clockwise (RIGHT to DOWN to LEFT to UP) and resets the anchor to (0,0) when
    /// the new direction is DOWN or RIGHT, or to (9,9) when it is LEFT or UP. The base method then
    /// snaps to that anchor and applies the new angle.
    /// </summary>
    protected override void Rotate()
    {
        switch (direction)
        {
            case EDirection.RIGHT:
                direction = EDirection.DOWN;
                currentXGridIndex = 0;
                currentYGridIndex = 0;
                break;
            case EDirection.DOWN:
                direction = EDirection.LEFT;
                currentXGridIndex = 9;
                currentYGridIndex = 9;
                break;
            case EDirection.LEFT:
                direction = EDirection.UP;
                currentXGridIndex = 9;
                currentYGridIndex = 9;
                break;
            case EDirection.UP:
                direction = EDirection.RIGHT;
                currentXGridIndex = 0;
                currentYGridIndex = 0;
                break;
        }

        // Before snapping, every cell gets the current state and validity, with RIGHT as its
        // direction.
        SetTargetState(currentState, !invalid, EDirection.RIGHT);
        base.Rotate();
    }
}
