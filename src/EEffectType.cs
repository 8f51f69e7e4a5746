/// <summary>
/// Kind of effect a ship action has on a zone of cells.
/// </summary>
public enum EEffectType
{
}
