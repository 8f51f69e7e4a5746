/*
 * Carries one player's full ship layout. Serialize writes a header of player id, count and
 * placement flag, followed by Count fixed-size ship records. Deserialize reads the same fields
 * back in the same order, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.AllShips)]
public class PlayLinkMessageAllShips : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public int Count { get; set; }
    public bool SkipPlacement { get; set; }

    private readonly List<PlayLinkMessageShipPosition> ships = new List<PlayLinkMessageShipPosition>();

    public List<PlayLinkMessageShipPosition> Ships { get { return ships; } }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(Count);
        writer.Write(SkipPlacement);
        // Loops over Count rather than ships.Count, so Count must not exceed the list length or
        // the indexing throws; each record is two bytes, two ints and two bools.
        for (int i = 0; i < Count; i++)
        {
            writer.Write((byte)ships[i].Type);
            writer.Write((byte)ships[i].Direction);
            writer.Write(ships[i].X);
            writer.Write(ships[i].Y);
            writer.Write(ships[i].WhiteActionAvailable);
            writer.Write(ships[i].RedActionAvailable);
        }
    }

    public override bool IsValidMessage()
    {
        // Accepts only player ids -1, 0 and 1, and requires the declared Count to equal the number
        // of ships actually held.
        return (PlayerId >= -1 && PlayerId <= 1 && Count >= 0 && Count == ships.Count);
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Count{2}, real ship count {3}", base.ToString(), PlayerId, Count, ships.Count);
    }

    public static PlayLinkMessageAllShips Deserialize(NetworkReader reader)
    {
        PlayLinkMessageAllShips lMessage = new PlayLinkMessageAllShips()
        {
            PlayerId = reader.ReadInt32(),
            Count = reader.ReadInt32(),
            SkipPlacement = reader.ReadBoolean()
        };

        // A zero or negative Count reads no ship records.
        for (int i = 0; i < lMessage.Count; i++)
        {
            lMessage.ships.Add(new PlayLinkMessageShipPosition()
            {
                Type = (EShipType)reader.ReadByte(),
                Direction = (EDirection)reader.ReadByte(),
                X = reader.ReadInt32(),
                Y = reader.ReadInt32(),
                WhiteActionAvailable = reader.ReadBoolean(),
                RedActionAvailable = reader.ReadBoolean()
            });
        }

        return lMessage;
    }
}
