using UnityEngine.Networking;

/// <summary>
/// Wire layout is Int32 port, then a float time-out in seconds.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.RequestAvatarStream)]
public class PlayLinkMessageRequestAvatarStream : PlayLinkMessage
{
    /// <summary>
    /// Port the avatar is streamed on.
    /// </summary>
    public int NewPort { get; set; }
    /// <summary>
    /// Seconds the avatar socket stays open.
    /// </summary>
    public float TimeOut { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(NewPort);
        writer.Write(TimeOut);
    }

    public override bool IsValidMessage()
    {
        return (NewPort > 0
                && NewPort <= ushort.MaxValue
                && TimeOut >= 0f);
    }

    public override string ToString()
    {
        return string.Format("{0} NewPort:{1}, TimeOut:{2}", base.ToString(), NewPort, TimeOut);
    }

    public static PlayLinkMessageRequestAvatarStream Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageRequestAvatarStream
        {
            NewPort = reader.ReadInt32(),
            TimeOut = reader.ReadSingle()
        };
    }
}
