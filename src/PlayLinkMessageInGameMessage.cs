using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 sender side, then the message id byte.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.InGameMessage)]
public class PlayLinkMessageInGameMessage : PlayLinkMessage
{
    public EInGameMessage InGameMessage { get; set; }
    /// <summary>
    /// Id of the sending player.
    /// </summary>
    public int PlayerSide { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerSide);
        writer.Write((byte)InGameMessage);
    }

    /// <summary>
    /// The message id is not checked against the enum: the ids come from the message panel
    /// buttons and the message map, not from named values.
    /// </summary>
    public override bool IsValidMessage()
    {
        return (PlayerSide >= -1 && PlayerSide <= 1);
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerSide:{1}, Message:{2}", base.ToString(), PlayerSide, InGameMessage);
    }

    public static PlayLinkMessageInGameMessage Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageInGameMessage
        {
            PlayerSide = reader.ReadInt32(),
            InGameMessage = (EInGameMessage)reader.ReadByte()
        };
    }
}
