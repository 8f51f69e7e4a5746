/*
 * Carries the lock state of one screen's menu elements. Serialize and the static Deserialize use
 * the same field order, and Count travels apart from the list, so a sender fills MenuElements and
 * sets Count to its size before sending.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is the screen as UInt16, an Int32 count, then one bool per menu element (true when
/// the element is unlocked).
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.MenuLockState)]
public class PlayLinkMessageMenuLockState : PlayLinkMessage
{
    public GameScreen Screen { get; set; }
    public int Count { get; set; }
    public List<bool> MenuElements { get; } = new List<bool>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((ushort)Screen);
        writer.Write(Count);

        // Writes Count entries rather than MenuElements.Count, so the two must agree;
        // IsValidMessage checks this.
        for (int i = 0; i < Count; i++)
        {
            writer.Write(MenuElements[i]);
        }
    }

    public override bool IsValidMessage()
    {
        return (Enum.IsDefined(typeof(GameScreen), Screen)
                && Count >= 0
                && Count == MenuElements.Count);
    }

    public override string ToString()
    {
        return string.Format("{0} Screen:{1}, Count:{2}, Elements:{3}", base.ToString(), Screen, Count, string.Join(",", MenuElements));
    }

    public static PlayLinkMessageMenuLockState Deserialize(NetworkReader reader)
    {
        PlayLinkMessageMenuLockState message = new PlayLinkMessageMenuLockState
        {
            Screen = (GameScreen)reader.ReadUInt16(),
            Count = reader.ReadInt32()
        };

        // A negative count read from the wire adds nothing here, and IsValidMessage then rejects
        // the message.
        for (int i = 0; i < message.Count; i++)
        {
            message.MenuElements.Add(reader.ReadBoolean());
        }

        return message;
    }
}
