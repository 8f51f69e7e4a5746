/*
 * Sends one player's grid as a list of cells, each with byte coordinates and a byte state, plus a
 * checksum the sender computes from those cells. The receiver recomputes the checksum from the
 * decoded cells in IsValidMessage and rejects the message if the two differ. DeserializeIntoCached
 * refills an existing message, reusing cell objects in place and trimming extras, while
 * Deserialize always builds new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.GridState)]
public class PlayLinkMessageGridState : PlayLinkMessage
{
	public int PlayerId { get; set; }
	public bool IsForPlacement { get; set; }
	public List<PlayLinkMessageGridCellState> GridCells { get; } = new List<PlayLinkMessageGridCellState>();

	/// <summary>
	/// Calculated GridManager checksum
	/// </summary>
	public int GridCheckSum { get; set; }

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(PlayerId);
		writer.Write(IsForPlacement);
		// The cell count is a single byte, so at most 255 cells can be described; validation
		// further limits it to 1 through 100.
		writer.Write((byte)GridCells.Count);

		foreach(PlayLinkMessageGridCellState gridCell in GridCells)
		{
			writer.Write(gridCell.X);
			writer.Write(gridCell.Y);
			writer.Write((byte)gridCell.CellState);
		}

		writer.Write(GridCheckSum);
	}
	
	public override bool IsValidMessage()
	{
		// Count is checked before First(), so && short-circuits and an empty list fails without
		// throwing; only the first cell's state is checked against ECellState.
		return (PlayerId >= -1
				&& PlayerId <= 1
				&& GridCells.Count <= 100
				&& GridCells.Count >= 1
				&& Enum.IsDefined(typeof(ECellState), GridCells.First().CellState)
				&& GridCheckSum == GenerateGridCheckSum());
	}
	
	public override string ToString()
	{
        return base.ToString() + " PlayerId:" + PlayerId.ToString() + " GridCellsCount:" + GridCells.Count.ToString()
			+ " GridCheckSum:" + GridCheckSum.ToString() + " CalculatedGridCheckSum:" + GenerateGridCheckSum().ToString();
	}

	public static PlayLinkMessageGridState Deserialize(NetworkReader reader)
	{
		PlayLinkMessageGridState message = new PlayLinkMessageGridState
		{
			PlayerId = reader.ReadInt32(),
			IsForPlacement = reader.ReadBoolean()
		};
		
		var gridCount = (int)reader.ReadByte();

		for(int i = 0; i < gridCount; ++i)
		{
			message.GridCells.Add(new PlayLinkMessageGridCellState
			{
				X = reader.ReadByte(),
				Y = reader.ReadByte(),
				CellState = (ECellState)reader.ReadByte()
			});
		}

		message.GridCheckSum = reader.ReadInt32();

		return message;
	}

	public static void DeserializeIntoCached(PlayLinkMessageGridState cachedMessage, NetworkReader reader)
	{
		cachedMessage.PlayerId = reader.ReadInt32();
		cachedMessage.IsForPlacement = reader.ReadBoolean();
		var gridCount = (int)reader.ReadByte();

		for(int i = 0; i < gridCount; ++i)
		{
			// Existing cell objects are overwritten in place, and new ones are appended only when
			// the incoming count exceeds the cached list.
			if(i < cachedMessage.GridCells.Count)
			{
				cachedMessage.GridCells[i].X = reader.ReadByte();
				cachedMessage.GridCells[i].Y = reader.ReadByte();
				cachedMessage.GridCells[i].CellState = (ECellState)reader.ReadByte();
			}
			else
			{
				cachedMessage.GridCells.Add(new PlayLinkMessageGridCellState
				{
					X = reader.ReadByte(),
					Y = reader.ReadByte(),
					CellState = (ECellState)reader.ReadByte()
				});
			}
		}
		// Cells past the incoming count belong to an earlier message and are dropped.
		if (cachedMessage.GridCells.Count > gridCount)
		{
			cachedMessage.GridCells.RemoveRange(gridCount, cachedMessage.GridCells.Count - gridCount);
		}

		cachedMessage.GridCheckSum = reader.ReadInt32();
	}

	private int GenerateGridCheckSum()
	{
		// Sums (X + Y) times the state's byte value over all cells; for example, cells (2,3) with
		// state 1 and (0,4) with state 2 give 5 + 8 = 13, while cells at (0,0) or with state byte
		// 0 add nothing.
		return GridCells.Sum(state => (state.X + state.Y) * (byte)state.CellState);
	}
}

public class PlayLinkMessageGridCellState
{
	public byte X { get; set; }
	public byte Y { get; set; }
	public ECellState CellState { get; set; }
}
