/// <summary>
/// One grid cell, holding its state and its X and Y coordinates.
/// </summary>
public class BattleGridCell
{
	public ECellState State { get; set; }
	public int X { get; set; }
	public int Y { get; set; }
}
