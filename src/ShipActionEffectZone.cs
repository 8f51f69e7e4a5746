/*
 * Asset describing one effect zone of a ship action: its effect type, boolean flags, horizontal
 * and vertical ranges, and listed cells.
 */
using UnityEngine;

[CreateAssetMenu]
public class ShipActionEffectZone : ScriptableObject
{
    public EEffectType EffectType;
    public bool NoWhitePeg;
    public bool NoRedPeg;
    public bool NoMine;
    public bool IsRandom;
    public bool IsMine;
    public bool MustBeComplete;

    public Vector2 HorizontalRange;
    public Vector2 VerticalRange;

    public Vector2[] IreleventCells;
}
