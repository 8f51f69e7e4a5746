using System;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, bool, Int32 X, Int32 Y, direction byte.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.TorpedoArrow)]
public class PlayLinkMessageTorpedoArrow : PlayLinkMessage
{
    public int PlayerId { get; set; }
    /// <summary>
    /// True removes the arrow at X, Y instead of placing one.
    /// </summary>
    public bool RemoveArrow { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public EDirection Direction { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(RemoveArrow);
        writer.Write(X);
        writer.Write(Y);
        writer.Write((byte)Direction);
    }

    public override bool IsValidMessage()
    {
        return (PlayerId >= -1
                && PlayerId <= 1
                && Enum.IsDefined(typeof(EDirection), Direction));
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Remove:{2}, X:{3}, Y:{4}, Direction:{5}", base.ToString(), PlayerId, RemoveArrow, X, Y, Direction);
    }

    public static PlayLinkMessageTorpedoArrow Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageTorpedoArrow
        {
            PlayerId = reader.ReadInt32(),
            RemoveArrow = reader.ReadBoolean(),
            X = reader.ReadInt32(),
            Y = reader.ReadInt32(),
            Direction = (EDirection)reader.ReadByte()
        };
    }
}
