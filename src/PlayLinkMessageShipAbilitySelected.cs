/*
 * Reports which ship and which action colour a player picked. The same three fields go out and
 * come back in one fixed order, with both enums narrowed to a byte each.
 */
using System;
using UnityEngine.Networking;

/// <summary>
/// The ship action chosen in the app. Wire layout is Int32 player id, ship type byte, action
/// colour byte.
/// </summary>
[PlayLinkMessage(PlayLinkMessageType.SHIP_ABILITY_SELECTED)]
public class PlayLinkMessageShipAbilitySelected : PlayLinkMessage
{
    public int PlayerId { get; set; }
    public EShipType Type { get; set; }
    public EActionColorType ActionType { get; set; }

    public override void Serialize(NetworkWriter writer)
    {
        writer.Write(PlayerId);
        // Each enum value must fit in a byte, since only its low byte is sent.
        writer.Write((byte)Type);
        writer.Write((byte)ActionType);
    }

    public override bool IsValidMessage()
    {
        // Fails when the id is outside -1 to 1, or when either byte read back matches no enum
        // member.
        return (PlayerId >= -1
                && PlayerId <= 1
                && Enum.IsDefined(typeof(EShipType), Type)
                && Enum.IsDefined(typeof(EActionColorType), ActionType));
    }

    public override string ToString()
    {
        return string.Format("{0} PlayerId:{1}, Type:{2}, ActionType:{3}", base.ToString(), PlayerId, Type, ActionType);
    }

    public static PlayLinkMessageShipAbilitySelected Deserialize(NetworkReader reader)
    {
        return new PlayLinkMessageShipAbilitySelected
        {
            PlayerId = reader.ReadInt32(),
            Type = (EShipType)reader.ReadByte(),
            ActionType = (EActionColorType)reader.ReadByte()
        };
    }
}
