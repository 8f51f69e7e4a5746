/*
 * Sends where one ship of one player lies and which of its two actions are open. Serialize and
 * Deserialize share one fixed order of seven fields, with type and direction narrowed to a byte
 * each.
 */
using System;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, type byte, direction byte, Int32 X, Int32 Y and the two action
/// flags; PlayLinkMessageAllShips writes the same fields without the player id for each ship.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ShipPosition)]
public class PlayLinkMessageShipPosition : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public EShipType Type { get; set; }
    public EDirection Direction { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public bool WhiteActionAvailable { get; set; }
    public bool RedActionAvailable { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        // The message body comes to 16 bytes: four for the id, one each for type and direction,
        // four each for X and Y, and one for each flag.
        writer.Write(PlayerId);
        writer.Write((byte)Type);
        writer.Write((byte)Direction);
        writer.Write(X);
        writer.Write(Y);
        writer.Write(WhiteActionAvailable);
        writer.Write(RedActionAvailable);
    }

    public override bool IsValidMessage()
    {
        // Only the id range and both enums are checked; X, Y and the two flags pass as they are.
        return (PlayerId >= -1
                && PlayerId <= 1
                && Enum.IsDefined(typeof(EShipType), Type)
                && Enum.IsDefined(typeof(EDirection), Direction));
    }

    public override string ToString()
    {
        // The two action flags are left out of the log text.
        return string.Format("{0} PlayerId:{1}, Type:{2}, Direction:{3}, X:{4}, Y:{5}", base.ToString(), PlayerId, Type, Direction, X, Y);
    }

    public static PlayLinkMessageShipPosition Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageShipPosition
        {
            PlayerId = reader.ReadInt32(),
            Type = (EShipType)reader.ReadByte(),
            Direction = (EDirection)reader.ReadByte(),
            X = reader.ReadInt32(),
            Y = reader.ReadInt32(),
            WhiteActionAvailable = reader.ReadBoolean(),
            RedActionAvailable = reader.ReadBoolean()
        };
    }
}
