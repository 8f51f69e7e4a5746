/// <summary>
/// How a ship action picks its targets on the enemy grid.
/// </summary>
public enum ETargetingType
{
    Toggle,
    Single,
    Path,
    Pattern
}
