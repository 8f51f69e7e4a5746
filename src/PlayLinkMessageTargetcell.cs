/// <summary>
/// One targeted cell: grid coordinates and the direction of the marker on it. An element of
/// PlayLinkMessageTarget and PlayLinkMessageMandatoryTargets.
/// </summary>
public class PlayLinkMessageTargetcell
{
    public int X { get; set; }
    public int Y { get; set; }
    public EDirection Direction { get; set; }
}
