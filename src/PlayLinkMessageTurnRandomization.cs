using UnityEngine.Networking;

/// <summary>
/// Wire layout is a single bool: true while the console draws who plays first.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.TurnRandomization)]
public class PlayLinkMessageTurnRandomization : PlayLinkMessage
{
    public bool Randomizing { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Randomizing);
    }

    public override bool IsValidMessage()
    {
        return true;
    }

    public override string ToString()
    {
        return base.ToString() + " Randomizing:" + Randomizing.ToString();
    }

    public static PlayLinkMessageTurnRandomization Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageTurnRandomization
        {
            Randomizing = reader.ReadBoolean()
        };
    }
}
