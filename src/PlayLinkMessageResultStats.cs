/*
 * Converts one player's end-of-game result between properties and the PlayLink byte stream.
 * Serialize writes the fields in a fixed order and Deserialize reads them back in that same order,
 * so any added or reordered field must change in both. IsValidMessage then checks only the player
 * id range and that Side is a defined EVersusSide.
 */
using System;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, bool, side byte, bool, five Int32 counts and a float accuracy.
/// A ShipsDestroyed of -1 and an Accuracy of -1 mean the stat does not apply.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ResultStats)]
public class PlayLinkMessageResultStats : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public bool WasNetworkGame { get; set; }
    public EVersusSide Side { get; set; }
    public bool HasWon { get; set; }
    public int ShipsDestroyed { get; set; }
    public int RemainingShips { get; set; }
    public int HitQuantity { get; set; }
    public int MissQuantity { get; set; }
    public int RevealQuantity { get; set; }
    /// <summary>
    /// Fraction of shots that hit, from 0 to 1.
    /// </summary>
    public float Accuracy { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(WasNetworkGame);
        // Side travels as one byte, and Deserialize casts it back unchecked, leaving a bad value
        // for IsValidMessage to reject.
        writer.Write((byte)Side);
        writer.Write(HasWon);
        writer.Write(ShipsDestroyed);
        writer.Write(RemainingShips);
        writer.Write(HitQuantity);
        writer.Write(MissQuantity);
        writer.Write(RevealQuantity);
        writer.Write(Accuracy);
    }

    public override bool IsValidMessage()
    {
        // PlayerId may be -1, 0 or 1; counts and Accuracy go unchecked, so their -1 markers pass.
        return (PlayerId >= -1
                && PlayerId <= 1
                && Enum.IsDefined(typeof(EVersusSide), Side));
    }

    public override string ToString()
    {
        // Logs identity and outcome only, leaving out the counts and accuracy.
        return string.Format("{0} PlayerId:{1}, Side:{2}, HasWon:{3}, NetworkGame:{4}", base.ToString(), PlayerId, Side, HasWon, WasNetworkGame);
    }

    public static PlayLinkMessageResultStats Deserialize(NetworkReader reader)
    {
        // Initializer assignments run in written order, so the reads follow the Serialize
        // sequence.
        return new PlayLinkMessageResultStats
        {
            PlayerId = reader.ReadInt32(),
            WasNetworkGame = reader.ReadBoolean(),
            Side = (EVersusSide)reader.ReadByte(),
            HasWon = reader.ReadBoolean(),
            ShipsDestroyed = reader.ReadInt32(),
            RemainingShips = reader.ReadInt32(),
            HitQuantity = reader.ReadInt32(),
            MissQuantity = reader.ReadInt32(),
            RevealQuantity = reader.ReadInt32(),
            Accuracy = reader.ReadSingle()
        };
    }
}
