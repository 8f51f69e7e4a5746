/// <summary>
/// Look of a ship action panel. Each value equals the integer given to the panel animator's
/// "state" parameter.
/// </summary>
public enum EShipPanelState
{
    Idle = 0,
    Unselected = 1,
    Disabled = 2,
    Closed = 3,
    ClassicDisabled = 4,
    Classic = 5,
    ClosedDisabled = 6
}
