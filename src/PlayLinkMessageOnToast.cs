using System;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is the toast type byte, then an Int32 value (the turns left for NbTurnLeft).
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.OnToast)]
public class PlayLinkMessageOnToast : PlayLinkMessage
{
    public ToastType Type { get; set; }
    public int Value { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((byte)Type);
        writer.Write(Value);
    }

    public override bool IsValidMessage()
    {
        return Enum.IsDefined(typeof(ToastType), Type);
    }

    public override string ToString()
    {
        return string.Format("{0} Type:{1}, Value:{2}", base.ToString(), Type, Value);
    }

    public static PlayLinkMessageOnToast Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageOnToast
        {
            Type = (ToastType)reader.ReadByte(),
            Value = reader.ReadInt32()
        };
    }
}
