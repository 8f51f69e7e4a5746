using System;
using UnityEngine.Networking;

/// <summary>
/// A ship taken off the placement grid. Wire layout is Int32 player id, then the ship type byte.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.PlacementShipRemovedFromGrid)]
public class PlayLinkMessageRemoveShip : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public EShipType Type { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write((byte)Type);
    }

    public override bool IsValidMessage()
    {
        return (PlayerId >= -1
                && PlayerId <= 1
                && Enum.IsDefined(typeof(EShipType), Type));
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Type:{2}", base.ToString(), PlayerId, Type);
    }

    public static PlayLinkMessageRemoveShip Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageRemoveShip
        {
            PlayerId = reader.ReadInt32(),
            Type = (EShipType)reader.ReadByte()
        };
    }
}
