using UnityEngine.Networking;

/// <summary>
/// A shot at one cell of the enemy grid. Wire layout is Int32 X, then Int32 Y.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ShootAtGridCell)]
public class PlayLinkMessageShootAtGridCell : PlayLinkMessage
{
    public int X { get; set; }
    public int Y { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(X);
        writer.Write(Y);
    }

    /// <summary>
    /// Both coordinates lie on the 10 by 10 grid, 0 to 9.
    /// </summary>
    public override bool IsValidMessage()
    {
        return (X >= 0
                && X <= 9
                && Y >= 0
                && Y <= 9);
    }

    public override string ToString()
    {
        return string.Format("{0} X:{1}, Y:{2}", base.ToString(), X, Y);
    }

    public static PlayLinkMessageShootAtGridCell Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageShootAtGridCell
        {
            X = reader.ReadInt32(),
            Y = reader.ReadInt32()
        };
    }
}
