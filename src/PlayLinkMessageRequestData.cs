using System;
using UnityEngine.Networking;

/// <summary>
/// Asks the console for statistics or leaderboard data. Wire layout is a single data type byte.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.RequestData)]
public class PlayLinkMessageRequestData : PlayLinkMessage
{
    public EDataRequestType DataType { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((byte)DataType);
    }

    public override bool IsValidMessage()
    {
        return Enum.IsDefined(typeof(EDataRequestType), DataType);
    }

    public override string ToString()
    {
        return base.ToString() + " DataType:" + DataType.ToString();
    }

    public static PlayLinkMessageRequestData Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageRequestData
        {
            DataType = (EDataRequestType)reader.ReadByte()
        };
    }
}
