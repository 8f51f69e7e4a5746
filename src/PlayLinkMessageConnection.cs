/*
 * Reports a player's connection state: the player id, whether they disconnected and why, and
 * whether the hotspot is on, written and read back in that fixed order.
 */
using System;
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.Connection)]
public class PlayLinkMessageConnection : PlayLinkMessage
{
	public int PlayerId { get; set; }
	public bool HasDisconnected { get; set; }
	public EDisconnectReason Reason { get; set; }
	public bool IsHotSpotActivated { get; set; }

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(PlayerId);
		writer.Write(HasDisconnected);
		writer.Write((byte)Reason);
		writer.Write(IsHotSpotActivated);
	}

	public override bool IsValidMessage()
	{
		// Accepts player ids -1 to 1 only, and a reason byte that maps to a defined
		// EDisconnectReason.
		return (PlayerId >= -1
				&& PlayerId <= 1
				&& Enum.IsDefined(typeof(EDisconnectReason), Reason));
	}

	public static PlayLinkMessageConnection Deserialize(NetworkReader reader)
	{
		return new PlayLinkMessageConnection
		{
			PlayerId = reader.ReadInt32(),
			HasDisconnected = reader.ReadBoolean(),
			Reason = (EDisconnectReason)reader.ReadByte(),
			IsHotSpotActivated = reader.ReadBoolean()
		};
	}
}
