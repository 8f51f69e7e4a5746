/*
 * Sends one player's ready flag; Deserialize reads the Int32 id and the bool back in the order
 * Serialize writes them.
 */
using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 player id, then a bool.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.ReadyStatusChange)]
public class PlayLinkMessagePlayerReadyStatusChange : PlayLinkMessage
{
    public int Id { get; set; }
    public bool Ready { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Id);
        writer.Write(Ready);
    }

    public override bool IsValidMessage()
    {
        // Only ids -1, 0 and 1 pass, and any other id fails; Ready is a bool and needs no check.
        return (Id >= -1 && Id <= 1);
    }

    public override string ToString()
    {
        return string.Format("{0} Id:{1}, Ready:{2}", base.ToString(), Id, Ready);
    }

    public static PlayLinkMessagePlayerReadyStatusChange Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessagePlayerReadyStatusChange
        {
            Id = reader.ReadInt32(),
            Ready = reader.ReadBoolean()
        };
    }
}
