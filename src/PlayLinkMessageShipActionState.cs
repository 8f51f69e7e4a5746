/// <summary>
/// Availability of one action of one ship, an element of PlayLinkMessageShipActionStatus.
/// </summary>
public class PlayLinkMessageShipActionState
{
    public EShipType Type { get; set; }
    /// <summary>
    /// Index of the action among the ship's action toggles.
    /// </summary>
    public int ActionIndex { get; set; }
    public bool Available { get; set; }
}
