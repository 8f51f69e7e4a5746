/*
 * Carries which campaign result panel to show as a single byte, and rejects any decoded byte that
 * matches no defined ECampaignPanel value.
 */
using System;
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.CampaignResultScreen)]
public class PlayLinkMessageCampaignResultScreen : PlayLinkMessage
{
	public ECampaignPanel panel;

	public override void Serialize(NetworkWriter writer)
	{
		// One byte on the wire, so Deserialize must read exactly one byte back.
		writer.Write((byte)panel);
	}

	public override bool IsValidMessage()
	{
		return Enum.IsDefined(typeof(ECampaignPanel), panel);
	}

	public override string ToString()
	{
        return base.ToString() + " ECampaignPanel:" + panel.ToString();
    }

	public static PlayLinkMessageCampaignResultScreen Deserialize(NetworkReader reader)
	{
		return new PlayLinkMessageCampaignResultScreen
		{
			panel = (ECampaignPanel)reader.ReadByte()
		};
	}
}
