using System.Text;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is the game mode name key as a string, nine Int32 counts in declaration order, a
/// float accuracy, Int32 score, bool, Int32 fleet index, Int32 skin index. A count of -1 means the
/// stat does not apply to the mode.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.Statistics)]
public class PlayLinkMessageStatistics : PlayLinkMessage
{
    /// <summary>
    /// Localization key of the game mode the statistics are for.
    /// </summary>
    public string CurrentGameModeNameLocKey { get; set; }
    public int NbLocalWon { get; set; }
    public int NbOnlineWon { get; set; }
    public int NbRedSpent { get; set; }
    public int NbWhiteSpent { get; set; }
    public int NbShipLost { get; set; }
    public int NbShipDestroyed { get; set; }
    public int NbDetected { get; set; }
    public int NbMissed { get; set; }
    public int NbHit { get; set; }
    /// <summary>
    /// Fraction of shots that hit, from 0 to 1.
    /// </summary>
    public float Accuracy { get; set; }
    public int Score { get; set; }
    public bool NeedMostUsedFleet { get; set; }
    /// <summary>
    /// Fleet index from 0 to 3, or -1 when no fleet was recorded.
    /// </summary>
    public int MostUsedFleetIndex { get; set; }
    public int MostUsedSkinIndex { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(!string.IsNullOrEmpty(CurrentGameModeNameLocKey) ? CurrentGameModeNameLocKey : string.Empty);
        writer.Write(NbLocalWon);
        writer.Write(NbOnlineWon);
        writer.Write(NbRedSpent);
        writer.Write(NbWhiteSpent);
        writer.Write(NbShipLost);
        writer.Write(NbShipDestroyed);
        writer.Write(NbDetected);
        writer.Write(NbMissed);
        writer.Write(NbHit);
        writer.Write(Accuracy);
        writer.Write(Score);
        writer.Write(NeedMostUsedFleet);
        writer.Write(MostUsedFleetIndex);
        writer.Write(MostUsedSkinIndex);
    }

    public override bool IsValidMessage()
    {
        // The fleet and skin indexes are looked up directly in the fleet map and the skin array.
        return (CurrentGameModeNameLocKey != null
                && MostUsedFleetIndex >= -1
                && MostUsedFleetIndex <= 3
                && MostUsedSkinIndex >= -1
                && MostUsedSkinIndex <= 5);
    }

    public override string ToString()
    {
        return string.Format("{0} Mode:{1}, Score:{2}, Accuracy:{3}", base.ToString(), CurrentGameModeNameLocKey, Score, Accuracy);
    }

    public static PlayLinkMessageStatistics Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageStatistics
        {
            CurrentGameModeNameLocKey = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
            NbLocalWon = reader.ReadInt32(),
            NbOnlineWon = reader.ReadInt32(),
            NbRedSpent = reader.ReadInt32(),
            NbWhiteSpent = reader.ReadInt32(),
            NbShipLost = reader.ReadInt32(),
            NbShipDestroyed = reader.ReadInt32(),
            NbDetected = reader.ReadInt32(),
            NbMissed = reader.ReadInt32(),
            NbHit = reader.ReadInt32(),
            Accuracy = reader.ReadSingle(),
            Score = reader.ReadInt32(),
            NeedMostUsedFleet = reader.ReadBoolean(),
            MostUsedFleetIndex = reader.ReadInt32(),
            MostUsedSkinIndex = reader.ReadInt32()
        };
    }
}
