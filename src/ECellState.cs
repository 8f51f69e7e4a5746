/// <summary>
/// State of a grid cell, sent as one byte. FOG is 0, so an unknown cell adds nothing to the grid
/// checksum.
/// </summary>
public enum ECellState
{
    FOG = 0,
    WATER = 1,
    HIT = 2,
    SUNK = 3,
    REVEALED = 4,
    MINED = 5,
    INVALID = 6
}
