/*
 * Sends the ship types that are unavailable as a 32-bit count followed by one byte per ship;
 * validation ties the declared count to the list's real size and caps it at six.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.CampaignUnavailableShips)]
public class PlayLinkMessageCampaignUnavailableShips : PlayLinkMessage
{
	public int Count;
	public readonly List<EShipType> UnavailableShips = new List<EShipType>();

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(Count);

		// Loops on Count, not on the list size, so the two must agree before Serialize is called.
		for(int i = 0; i < Count; i++)
		{
			// Write UNAVAILABLE ships
			writer.Write((byte)UnavailableShips[i]);
		}
	}

	public override bool IsValidMessage()
	{
		return (Count >= 0 
	         && Count <= 6
			 && Count == UnavailableShips.Count);
	}

	public override string ToString()
	{
        return base.ToString() + " Count:" + Count.ToString() + " real Count:" + UnavailableShips.Count.ToString();
    }

	public static PlayLinkMessageCampaignUnavailableShips Deserialize(NetworkReader reader)
	{
		PlayLinkMessageCampaignUnavailableShips message = new PlayLinkMessageCampaignUnavailableShips()
		{
			Count = reader.ReadInt32()
		};

		// The count from the wire drives the reads, so a zero or negative count adds no ships.
		for(int i = 0; i < message.Count; i++)
		{
			// Read UNAVAILABLE ships
			message.UnavailableShips.Add((EShipType)reader.ReadByte());
		}

		return message;
	}
}
