using System;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is the status byte, Int32 countdown in seconds, then a bool.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.OnlineStatusUpdate)]
public class PlayLinkMessageOnlineStatusUpdate : PlayLinkMessage
{
    public OnlineStatus Status { get; set; }
    /// <summary>
    /// Seconds before the game starts, shown while the status is GameStarting.
    /// </summary>
    public int GameStartCountdown { get; set; }
    /// <summary>
    /// True for public matchmaking, false for a session with invited friends.
    /// </summary>
    public bool IsPublic { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((byte)Status);
        writer.Write(GameStartCountdown);
        writer.Write(IsPublic);
    }

    public override bool IsValidMessage()
    {
        return Enum.IsDefined(typeof(OnlineStatus), Status);
    }

    public override string ToString()
    {
        return string.Format("{0} Status:{1}, Countdown:{2}, IsPublic:{3}", base.ToString(), Status, GameStartCountdown, IsPublic);
    }

    public static PlayLinkMessageOnlineStatusUpdate Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageOnlineStatusUpdate
        {
            Status = (OnlineStatus)reader.ReadByte(),
            GameStartCountdown = reader.ReadInt32(),
            IsPublic = reader.ReadBoolean()
        };
    }
}
