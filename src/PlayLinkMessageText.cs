using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is an Int32 count, then that many strings. The settings screens read the music
/// level from the first text and the sound level from the second.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.Text)]
public class PlayLinkMessageText : PlayLinkMessage
{
    public List<string> Texts { get; } = new List<string>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Texts.Count);

        foreach (string text in Texts)
        {
            writer.Write(!string.IsNullOrEmpty(text) ? text : string.Empty);
        }
    }

    public override bool IsValidMessage()
    {
        return Texts.All(text => text != null);
    }

    public override string ToString()
    {
        return base.ToString() + " Texts:" + string.Join("|", Texts);
    }

    public static PlayLinkMessageText Deserialize(NetworkReader reader)
    {
        PlayLinkMessageText message = new PlayLinkMessageText();
        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            message.Texts.Add(Encoding.ASCII.GetString(reader.ReadBytesAndSize()));
        }

        return message;
    }
}
