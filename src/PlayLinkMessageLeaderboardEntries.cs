/*
 * Holds ranked leaderboard rows for a PlayLink message, along with the filter, ranking type and
 * game mode they belong to. Serialize writes the three header bytes, the row count and then each
 * row, and Deserialize reads them back in that same order, so the two must change together.
 * IsValidMessage rejects unknown header values and rows with a null name or value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is filter byte, type byte, game mode byte, an Int32 count, then per entry an Int32
/// rank and the player name and value as strings.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.LeaderboardEntries)]
public class PlayLinkMessageLeaderboardEntries : PlayLinkMessage
{
    public LeaderboardFilter Filter { get; set; }
    public LeaderboardType Type { get; set; }
    public EGameMode GameMode { get; set; }
    public List<PlayLinkMessageLeaderboardEntry> Entries { get; } = new List<PlayLinkMessageLeaderboardEntry>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((byte)Filter);
        writer.Write((byte)Type);
        writer.Write((byte)GameMode);
        writer.Write(Entries.Count);

        foreach (PlayLinkMessageLeaderboardEntry entry in Entries)
        {
            writer.Write(entry.Rank);
            // A null or empty name or value is written as an empty string, so every row written
            // carries both strings.
            writer.Write(!string.IsNullOrEmpty(entry.PlayerName) ? entry.PlayerName : string.Empty);
            writer.Write(!string.IsNullOrEmpty(entry.Value) ? entry.Value : string.Empty);
        }
    }

    public override bool IsValidMessage()
    {
        // Deserialize casts the header bytes without checks, so a Filter byte of 5 comes through
        // as an undefined value and is rejected only here.
        return (Enum.IsDefined(typeof(LeaderboardFilter), Filter)
                && Enum.IsDefined(typeof(LeaderboardType), Type)
                && Enum.IsDefined(typeof(EGameMode), GameMode)
                && Entries.All(entry => entry.PlayerName != null && entry.Value != null));
    }

    public override string ToString()
    {
        return string.Format("{0} Filter:{1}, Type:{2}, GameMode:{3}, Count:{4}", base.ToString(), Filter, Type, GameMode, Entries.Count);
    }

    public static PlayLinkMessageLeaderboardEntries Deserialize(NetworkReader reader)
    {
        PlayLinkMessageLeaderboardEntries message = new PlayLinkMessageLeaderboardEntries
        {
            Filter = (LeaderboardFilter)reader.ReadByte(),
            Type = (LeaderboardType)reader.ReadByte(),
            GameMode = (EGameMode)reader.ReadByte()
        };
        // This count drives the loop below, and a count of 0 or a negative one adds no rows.
        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            message.Entries.Add(new PlayLinkMessageLeaderboardEntry
            {
                Rank = reader.ReadInt32(),
                PlayerName = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
                Value = Encoding.ASCII.GetString(reader.ReadBytesAndSize())
            });
        }

        return message;
    }
}
