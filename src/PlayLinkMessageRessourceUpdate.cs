using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, Int32 white resources, Int32 red resources, the same triple as
/// each RessourceUpdate of the game state.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.RessourceUpdate)]
public class PlayLinkMessageRessourceUpdate : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public int WhiteRessources { get; set; }
    public int RedRessources { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(WhiteRessources);
        writer.Write(RedRessources);
    }

    public override bool IsValidMessage()
    {
        return (PlayerId >= -1 && PlayerId <= 1);
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, White:{2}, Red:{3}", base.ToString(), PlayerId, WhiteRessources, RedRessources);
    }

    public static PlayLinkMessageRessourceUpdate Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageRessourceUpdate
        {
            PlayerId = reader.ReadInt32(),
            WhiteRessources = reader.ReadInt32(),
            RedRessources = reader.ReadInt32()
        };
    }
}
