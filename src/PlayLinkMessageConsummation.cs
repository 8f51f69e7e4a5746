/*
 * Carries one unsigned 32-bit message id, written as the only field and read back by Deserialize
 * into a new message.
 */
using UnityEngine.Networking;

[PlayLinkMessage(PlayLinkMessageType.MessageConsummation)]
public class PlayLinkMessageConsummation : PlayLinkMessage
{
	public uint ConsummationMessageId { get; set; }

	public override void Serialize(NetworkWriter writer)
	{
		writer.Write(ConsummationMessageId);
	}
	
	public static PlayLinkMessageConsummation Deserialize(NetworkReader reader)
	{
		return new PlayLinkMessageConsummation
		{
			ConsummationMessageId = reader.ReadUInt32()
		};
	}
}
