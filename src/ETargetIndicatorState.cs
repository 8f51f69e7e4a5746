/// <summary>
/// Look of a target marker cell, passed as an int to the animators' "State" parameter.
/// </summary>
public enum ETargetIndicatorState
{
    Invisible = 0,
    Static = 1,
    Unknowned = 2,
    Mandatory = 3,
    DirectionArrow = 4,
    IndicationArrow = 5,
    RippleCorner = 6,
    RippleSide = 7,
    RippleMiddle = 8
}
