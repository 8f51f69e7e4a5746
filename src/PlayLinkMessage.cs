/*
 * Base type for network messages: each subclass writes its own fields through Serialize, and Cast
 * narrows a received base message to a concrete subclass.
 */
using UnityEngine;
using UnityEngine.Networking;

public abstract class PlayLinkMessage
{
    public uint MessageId { get; set; }
    public uint MessageBehind { get; set; }

    public abstract void Serialize(NetworkWriter writer);

    /// <summary>
    /// Defaults to false, so a subclass that does not override it is always reported invalid.
    /// </summary>
    public virtual bool IsValidMessage()
    {
        return false;
    }

    public override string ToString()
    {
        return string.Format("MessageId:{0}, MessageBehind:{1}", MessageId, MessageBehind);
    }

    public static T Cast<T>(PlayLinkMessage message) where T : PlayLinkMessage
    {
        T lMessage = message as T;

        if (lMessage == null)
        {
            Debug.LogErrorFormat("[PlayLinkMessage::CastMessage] Unable to cast message to requested type: {0}. Actual: {1}", typeof(T).Name, message.GetType().Name);
            return null;
        }

        return lMessage;
    }
}
