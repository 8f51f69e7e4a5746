/// <summary>
/// Look of a placement grid anchor under a dragged ship.
/// </summary>
public enum EIndicatorState
{
    Invisible,
    Valid,
    Invalid
}
