using UnityEngine.Networking;

/// <summary>
/// Sent right after connecting so the console can check that both sides speak the same protocol.
/// Wire layout is Int32 application version, then Int32 expected console version.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.VersionValidation)]
public class PlayLinkMessageVersionValidation : PlayLinkMessage
{
    public int ApplicationVersion { get; set; }
    public int ExpectedPS4Version { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(ApplicationVersion);
        writer.Write(ExpectedPS4Version);
    }

    public override bool IsValidMessage()
    {
        return (ApplicationVersion >= 0 && ExpectedPS4Version >= 0);
    }

    public override string ToString()
    {
        return string.Format("{0} ApplicationVersion:{1}, ExpectedPS4Version:{2}", base.ToString(), ApplicationVersion, ExpectedPS4Version);
    }

    public static PlayLinkMessageVersionValidation Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageVersionValidation
        {
            ApplicationVersion = reader.ReadInt32(),
            ExpectedPS4Version = reader.ReadInt32()
        };
    }
}
