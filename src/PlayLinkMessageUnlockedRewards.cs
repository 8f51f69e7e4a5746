/*
 * Carries which rewards are unlocked as a bool array, writing a length prefix and then one bool
 * per entry, which Deserialize reads back in the same order.
 */
using UnityEngine.Networking;

/// <summary>
/// Wire layout is an Int32 count, then one bool per reward (true when unlocked).
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.UnlockedRewards)]
public class PlayLinkMessageUnlockedRewards : PlayLinkMessage
{
    /// <summary>
    /// Starts empty, so a fresh message serializes as a count of 0 with no bools.
    /// </summary>
    public bool[] Unlocks { get; set; } = new bool[0];

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Unlocks.Length);

        for (int i = 0; i < Unlocks.Length; i++)
        {
            writer.Write(Unlocks[i]);
        }
    }

    public override bool IsValidMessage()
    {
        return Unlocks != null;
    }

    public override string ToString()
    {
        return base.ToString() + " Count:" + Unlocks.Length.ToString();
    }

    public static PlayLinkMessageUnlockedRewards Deserialize(NetworkReader reader)
    {
        // The count sizes the array before the loop, so a count of 3 reads exactly three bools.
        int count = reader.ReadInt32();
        PlayLinkMessageUnlockedRewards message = new PlayLinkMessageUnlockedRewards
        {
            Unlocks = new bool[count]
        };

        for (int i = 0; i < count; i++)
        {
            message.Unlocks[i] = reader.ReadBoolean();
        }

        return message;
    }
}
