/*
 * Sends one region value as a single byte and reads it back the same way.
 */
using System;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is a single region byte.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.Region)]
public class PlayLinkMessageRegion : PlayLinkMessage
{
    public ERegion Region { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((byte)Region);
    }

    public override bool IsValidMessage()
    {
        // The byte cast in Deserialize keeps any value from 0 to 255, so a byte that matches no
        // ERegion member is caught here.
        return Enum.IsDefined(typeof(ERegion), Region);
    }

    public override string ToString()
    {
        return base.ToString() + " Region:" + Region.ToString();
    }

    public static PlayLinkMessageRegion Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageRegion
        {
            Region = (ERegion)reader.ReadByte()
        };
    }
}
