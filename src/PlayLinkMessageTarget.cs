using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

/// <summary>
/// Cells targeted by the current action. Wire layout is Int32 player id, Int32 count, bool, then
/// per cell Int32 X, Int32 Y and a direction byte. Also sent under the UseAbility tag.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.Target)]
public class PlayLinkMessageTarget : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public int Count { get; set; }
    /// <summary>
    /// True fires at the cells; false only shows them as the current aim.
    /// </summary>
    public bool Fire { get; set; }
    public List<PlayLinkMessageTargetcell> Cells { get; } = new List<PlayLinkMessageTargetcell>();

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        writer.Write(Count);
        writer.Write(Fire);

        for (int i = 0; i < Count; i++)
        {
            writer.Write(Cells[i].X);
            writer.Write(Cells[i].Y);
            writer.Write((byte)Cells[i].Direction);
        }
    }

    public override bool IsValidMessage()
    {
        return (PlayerId >= -1
                && PlayerId <= 1
                && Count >= 0
                && Count == Cells.Count
                && Cells.All(cell => Enum.IsDefined(typeof(EDirection), cell.Direction)));
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Count:{2}, Fire:{3}, Cells:{4}", base.ToString(), PlayerId, Count, Fire, string.Join(" ", Cells.Select(cell => "(" + cell.X + "," + cell.Y + "," + cell.Direction + ")")));
    }

    public static PlayLinkMessageTarget Deserialize(NetworkReader reader)
    {
        PlayLinkMessageTarget message = new PlayLinkMessageTarget
        {
            PlayerId = reader.ReadInt32(),
            Count = reader.ReadInt32(),
            Fire = reader.ReadBoolean()
        };

        for (int i = 0; i < message.Count; i++)
        {
            message.Cells.Add(new PlayLinkMessageTargetcell
            {
                X = reader.ReadInt32(),
                Y = reader.ReadInt32(),
                Direction = (EDirection)reader.ReadByte()
            });
        }

        return message;
    }
}
