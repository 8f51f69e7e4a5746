using UnityEngine.Networking;

/// <summary>
/// Wire layout is a single Int32: the seconds left in the turn.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.TimerUpdate)]
public class PlayLinkMessageTimerUpdate : PlayLinkMessage
{
    public int TimeLeft { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(TimeLeft);
    }

    /// <summary>
    /// Any value is accepted: the timer view shows a negative time as 0:00.
    /// </summary>
    public override bool IsValidMessage()
    {
        return true;
    }

    public override string ToString()
    {
        return base.ToString() + " TimeLeft:" + TimeLeft.ToString();
    }

    public static PlayLinkMessageTimerUpdate Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageTimerUpdate
        {
            TimeLeft = reader.ReadInt32()
        };
    }

    public static void DeserializeIntoCached(PlayLinkMessageTimerUpdate cachedMessage, NetworkReader reader)
    {
        cachedMessage.TimeLeft = reader.ReadInt32();
    }
}
