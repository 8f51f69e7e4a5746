/*
 * Lists sunk ship types for one player id. Count is written ahead of the list and sets how many
 * bytes follow, so a sender keeps Count equal to Ships.Count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, Int32 count, then one byte per sunk ship type.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ShipSunk)]
public class PlayLinkMessageShipSunk : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public int Count { get; set; }
    public List<EShipType> Ships { get; } = new List<EShipType>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(Count);

        // Writes one byte per ship, so two sunk ships after the eight-byte id and count give ten
        // bytes in all.
        for (int i = 0; i < Count; i++)
        {
            writer.Write((byte)Ships[i]);
        }
    }

    public override bool IsValidMessage()
    {
        return (PlayerId >= -1
                && PlayerId <= 1
                && Count >= 0
                && Count == Ships.Count
                && Ships.All(ship => Enum.IsDefined(typeof(EShipType), ship)));
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Count:{2}, Ships:{3}", base.ToString(), PlayerId, Count, string.Join(",", Ships));
    }

    public static PlayLinkMessageShipSunk Deserialize(NetworkReader reader)
    {
        PlayLinkMessageShipSunk message = new PlayLinkMessageShipSunk
        {
            PlayerId = reader.ReadInt32(),
            Count = reader.ReadInt32()
        };

        // A negative count adds no ships, and IsValidMessage then rejects the message; each byte
        // is cast as it stands and checked there as well.
        for (int i = 0; i < message.Count; i++)
        {
            message.Ships.Add((EShipType)reader.ReadByte());
        }

        return message;
    }
}
