/// <summary>
/// Facing on the grid, sent as one byte and passed as an int to the animators' "Direction"
/// parameter. The values follow the clockwise turn RIGHT, DOWN, LEFT, UP.
/// </summary>
public enum EDirection
{
    RIGHT = 0,
    DOWN = 1,
    LEFT = 2,
    UP = 3
}
