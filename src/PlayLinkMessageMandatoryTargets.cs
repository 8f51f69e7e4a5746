using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

/// <summary>
/// Wire layout is an Int32 count, then per cell Int32 X, Int32 Y and a direction byte, as in
/// PlayLinkMessageTarget.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.MandatoryTargets)]
public class PlayLinkMessageMandatoryTargets : PlayLinkMessage
{
    /// <summary>
    /// Cells the current action has to target.
    /// </summary>
    public List<PlayLinkMessageTargetcell> Targets { get; } = new List<PlayLinkMessageTargetcell>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(Targets.Count);

        foreach (PlayLinkMessageTargetcell target in Targets)
        {
            writer.Write(target.X);
            writer.Write(target.Y);
            writer.Write((byte)target.Direction);
        }
    }

    public override bool IsValidMessage()
    {
        return Targets.All(target => Enum.IsDefined(typeof(EDirection), target.Direction));
    }

    public override string ToString()
    {
        return base.ToString() + " Count:" + Targets.Count.ToString();
    }

    public static PlayLinkMessageMandatoryTargets Deserialize(NetworkReader reader)
    {
        PlayLinkMessageMandatoryTargets message = new PlayLinkMessageMandatoryTargets();
        int count = reader.ReadInt32();

        for (int i = 0; i < count; i++)
        {
            message.Targets.Add(new PlayLinkMessageTargetcell
            {
                X = reader.ReadInt32(),
                Y = reader.ReadInt32(),
                Direction = (EDirection)reader.ReadByte()
            });
        }

        return message;
    }
}
