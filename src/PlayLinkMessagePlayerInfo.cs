using System.Text;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, bool, Int32 avatar index, then the player name and the online
/// id as strings.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.PlayerInfo)]
public class PlayLinkMessagePlayerInfo : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public bool NeedFullAvatar { get; set; }
    /// <summary>
    /// A negative index keeps the current avatar.
    /// </summary>
    public int DefaultAvatarIndex { get; set; }
    public string PlayerName { get; set; }
    public string OnlineID { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(NeedFullAvatar);
        writer.Write(DefaultAvatarIndex);
        // The app sends its profile without an online id, so a null string goes out as empty.
        writer.Write(!string.IsNullOrEmpty(PlayerName) ? PlayerName : string.Empty);
        writer.Write(!string.IsNullOrEmpty(OnlineID) ? OnlineID : string.Empty);
    }

    public override bool IsValidMessage()
    {
        return (PlayerId >= -1
                && PlayerId <= 1
                && PlayerName != null
                && OnlineID != null);
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Name:{2}, OnlineID:{3}, Avatar:{4}", base.ToString(), PlayerId, PlayerName, OnlineID, DefaultAvatarIndex);
    }

    public static PlayLinkMessagePlayerInfo Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessagePlayerInfo
        {
            PlayerId = reader.ReadInt32(),
            NeedFullAvatar = reader.ReadBoolean(),
            DefaultAvatarIndex = reader.ReadInt32(),
            PlayerName = Encoding.ASCII.GetString(reader.ReadBytesAndSize()),
            OnlineID = Encoding.ASCII.GetString(reader.ReadBytesAndSize())
        };
    }
}
