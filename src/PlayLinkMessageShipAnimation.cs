using UnityEngine.Networking;

/// <summary>
/// Wire layout is a single bool: true while a battle animation plays on the television.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ShipAnimation)]
public class PlayLinkMessageShipAnimation : PlayLinkMessage
{
    public bool AnimationPlaying { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(AnimationPlaying);
    }

    public override bool IsValidMessage()
    {
        return true;
    }

    public override string ToString()
    {
        return base.ToString() + " AnimationPlaying:" + AnimationPlaying.ToString();
    }

    public static PlayLinkMessageShipAnimation Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageShipAnimation
        {
            AnimationPlaying = reader.ReadBoolean()
        };
    }
}
