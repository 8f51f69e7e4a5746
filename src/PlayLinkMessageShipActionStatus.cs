/*
 * Sends, for one player id, which ship actions can be used. Count is written before the list and
 * drives both loops, so a sender sets Count to Actions.Count; Deserialize rebuilds one
 * PlayLinkMessageShipActionState per entry in the order Serialize wrote them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, Int32 count, then per action a type byte, an Int32 action index
/// and a bool.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ShipActionStatus)]
public class PlayLinkMessageShipActionStatus : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public int Count { get; set; }
    public List<PlayLinkMessageShipActionState> Actions { get; } = new List<PlayLinkMessageShipActionState>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(Count);

        // Each entry takes six bytes: a type byte, a four-byte index and a one-byte bool, so three
        // entries add 18 bytes after the eight-byte id and count.
        for (int i = 0; i < Count; i++)
        {
            writer.Write((byte)Actions[i].Type);
            writer.Write(Actions[i].ActionIndex);
            writer.Write(Actions[i].Available);
        }
    }

    public override bool IsValidMessage()
    {
        // Beyond the id range and the count match, every action needs a defined ship type and an
        // index of zero or more.
        return (PlayerId >= -1
                && PlayerId <= 1
                && Count >= 0
                && Count == Actions.Count
                && Actions.All(action => Enum.IsDefined(typeof(EShipType), action.Type) && action.ActionIndex >= 0));
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Count:{2}, real action count {3}", base.ToString(), PlayerId, Count, Actions.Count);
    }

    public static PlayLinkMessageShipActionStatus Deserialize(NetworkReader reader)
    {
        PlayLinkMessageShipActionStatus message = new PlayLinkMessageShipActionStatus
        {
            PlayerId = reader.ReadInt32(),
            Count = reader.ReadInt32()
        };

        for (int i = 0; i < message.Count; i++)
        {
            message.Actions.Add(new PlayLinkMessageShipActionState
            {
                Type = (EShipType)reader.ReadByte(),
                ActionIndex = reader.ReadInt32(),
                Available = reader.ReadBoolean()
            });
        }

        return message;
    }
}
