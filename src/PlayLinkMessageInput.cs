using System;
using UnityEngine.Networking;

/// <summary>
/// A controller input pressed on the app's behalf. Wire layout is the input control as an Int32.
/// Also sent under the MenuSelection, PlayerInputPress and RequestNewGameMode tags.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.Input)]
public class PlayLinkMessageInput : PlayLinkMessage
{
    public InControl.InputControlType InputType { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write((int)InputType);
    }

    public override bool IsValidMessage()
    {
        return Enum.IsDefined(typeof(InControl.InputControlType), InputType);
    }

    public override string ToString()
    {
        return base.ToString() + " InputType:" + InputType.ToString();
    }

    public static PlayLinkMessageInput Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageInput
        {
            InputType = (InControl.InputControlType)reader.ReadInt32()
        };
    }
}
