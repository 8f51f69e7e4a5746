/*
 * Describes one player's fleet choice, made either explicitly or at random: fleet and skin
 * indices, their unlock categories and three stats. Serialize writes nine fields in a fixed order.
 * Deserialize builds a new message from that stream, while DeserializeIntoCached overwrites an
 * existing instance in the same order without allocating, so all three must change together.
 * IsValidMessage bounds every numeric field and checks both unlock categories against
 * RewardCategory.
 */
using System;
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.FleetSelection)]
public class PlayLinkMessageFleetSelection : PlayLinkMessage
{
	public int PlayerId { get; set; }
	public bool IsRandom { get; set; }
	public int FleetIndex { get; set; }
	public int SkinIndex { get; set; }
	/// <summary>
	/// The requirement for unlocking the fleet
	/// </summary>
	public RewardCategory FleetUnlockRequirement { get; set; }
	/// <summary>
	/// The requirement for unlocking the skin
	/// </summary>
	public RewardCategory SkinUnlockRequirement { get; set; }
	public int RateOfFire { get; set; }
	public int Power { get; set; }
	public int Accuracy { get; set; }

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(PlayerId);
		writer.Write(IsRandom);
		writer.Write(FleetIndex);
		writer.Write(SkinIndex);
		// Unlock categories go out as one byte each, so Enum.IsDefined in IsValidMessage is what
		// rejects bytes that name no category.
		writer.Write((byte)FleetUnlockRequirement);
		writer.Write((byte)SkinUnlockRequirement);
		writer.Write(RateOfFire);
		writer.Write(Power);
		writer.Write(Accuracy);
	}

	public override bool IsValidMessage()
	{
		// Indices allow -1 through 5 and each stat 0 through 10; for example Power 11 fails while
		// FleetIndex -1 passes.
		return (PlayerId >= -1
				&& PlayerId <= 1
				&& FleetIndex >= -1
				&& FleetIndex <= 5
				&& SkinIndex >= -1
				&& SkinIndex <= 5
				&& Enum.IsDefined(typeof(RewardCategory), FleetUnlockRequirement)
				&& Enum.IsDefined(typeof(RewardCategory), SkinUnlockRequirement)
				&& RateOfFire >= 0
				&& RateOfFire <= 10
				&& Power >= 0
				&& Power <= 10
				&& Accuracy >= 0
				&& Accuracy <= 10);
	}

	public static PlayLinkMessageFleetSelection Deserialize(NetworkReader reader)
	{
		return new PlayLinkMessageFleetSelection
		{
			PlayerId = reader.ReadInt32(),
			IsRandom = reader.ReadBoolean(),
			FleetIndex = reader.ReadInt32(),
			SkinIndex = reader.ReadInt32(),
			FleetUnlockRequirement = (RewardCategory)reader.ReadByte(),
			SkinUnlockRequirement = (RewardCategory)reader.ReadByte(),
			RateOfFire = reader.ReadInt32(),
			Power = reader.ReadInt32(),
			Accuracy = reader.ReadInt32()
		};
	}

	public static void DeserializeIntoCached(PlayLinkMessageFleetSelection previousMessage, NetworkReader reader)
	{
		// Reads in exactly the order Serialize writes; a mismatch would shift every later field.
		previousMessage.PlayerId = reader.ReadInt32();
		previousMessage.IsRandom = reader.ReadBoolean();
		previousMessage.FleetIndex = reader.ReadInt32();
		previousMessage.SkinIndex = reader.ReadInt32();
		previousMessage.FleetUnlockRequirement = (RewardCategory)reader.ReadByte();
		previousMessage.SkinUnlockRequirement = (RewardCategory)reader.ReadByte();
		previousMessage.RateOfFire = reader.ReadInt32();
		previousMessage.Power = reader.ReadInt32();
		previousMessage.Accuracy = reader.ReadInt32();
	}

	public override string ToString()
	{
	    if (IsRandom)
	    {
	        // Random selections log only the player, since the fleet and skin fields are not shown
	        // in that case.
	        return string.Format("Player: {0}. Using random settings.", PlayerId);
	    }
	    else
	    {
	        return string.Format("Player: {0}. Fleet: {1} ({2}). Skin: {3} ({4})", PlayerId, FleetIndex, FleetUnlockRequirement, SkinIndex, SkinUnlockRequirement);
	    }
	}
}
