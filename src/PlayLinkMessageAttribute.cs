/*
 * Tags a message class with its message type; one per class, not inherited by subclasses.
 */
using System;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class PlayLinkMessageAttribute : Attribute
{
    public PlayLinkMessageAttribute(PlayLinkMessageType messageType)
    {
        MessageType = messageType;
    }

    public PlayLinkMessageType MessageType { get; private set; }
}
