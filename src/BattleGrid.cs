using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Holds one grid's cells and replaces them from play link grid-state messages, raising
/// OnCellsUpdated after each accepted message.
/// </summary>
public class BattleGrid
{
	public List<BattleGridCell> Cells { get; } = new List<BattleGridCell>();

    public event Action<BattleGrid> OnCellsUpdated;

    public int GridCheckSum { get; set; }

	/// <summary>Updates this grid with delta cell changes from a play link message</summary>
	public void SetFromPlayLink(PlayLinkMessageGridState message)
	{
        // Messages with a lower checksum are dropped, and an equal one is applied again. For
        // example, with a checksum of 5, a message with 4 is ignored and one with 5 rebuilds the
        // cells.
        if(this.GridCheckSum > message.GridCheckSum)
        {
            return;
        }

        GridCheckSum = message.GridCheckSum;

        Cells.Clear();
        Cells.AddRange(message.GridCells.Select(cell => new BattleGridCell {X = cell.X, Y = cell.Y, State = cell.CellState}));
        OnCellsUpdated?.Invoke(this);
	}
}
