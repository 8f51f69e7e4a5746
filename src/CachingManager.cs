/*
 * Reuses one message object for each of four PlayLink message types. The first message of a type
 * is deserialized into a new object, which is kept, and each later message of that type is read
 * into that same object. Callers therefore get the same instance back each time, and a message
 * they hold is overwritten by the next message of its type.
 */
using UnityEngine.Networking;

public class CachingManager : MonoSingleton<CachingManager>
{
    public PlayLinkMessageGameState PreviousGameStateMessage { get; private set; }
    /// <summary>
    /// This property is publicly settable and is not read or written by ProcessCachedMessage.
    /// </summary>
    public PlayLinkMessageOnlineStatusUpdate PreviousOnlineStatusMessage { get; set; }

    PlayLinkMessageGridState CachedGridStateMessage { get; set; }
    PlayLinkMessageFleetSelection CachedFleetSelectionMessage { get; set; }
    PlayLinkMessageTimerUpdate CachedTimerUpdateMessage { get; set; }


    /// <summary>
    /// Returns true with the cached instance for GameState, GridState, FleetSelection and
    /// TimerUpdate. The reader is read from only in those four cases.
    /// </summary>
    public bool ProcessCachedMessage(PlayLinkMessageType messageType, NetworkReader reader, out PlayLinkMessage message)
    {
        if (messageType == PlayLinkMessageType.GameState)
        {
            if (this.PreviousGameStateMessage != null)
            {
                PlayLinkMessageGameState.DeserializeIntoCached(PreviousGameStateMessage, reader);
            }
            else
            {
                PreviousGameStateMessage = PlayLinkMessageGameState.Deserialize(reader);
            }

            message = PreviousGameStateMessage;
            return true;
        }
        else if (messageType == PlayLinkMessageType.GridState)
        {
            if (this.CachedGridStateMessage != null)
            {
                PlayLinkMessageGridState.DeserializeIntoCached(CachedGridStateMessage, reader);
            }
            else
            {
                CachedGridStateMessage = PlayLinkMessageGridState.Deserialize(reader);
            }

            message = CachedGridStateMessage;
            return true;
        }
        else if (messageType == PlayLinkMessageType.FleetSelection)
        {
            if (this.CachedFleetSelectionMessage != null)
            {
                PlayLinkMessageFleetSelection.DeserializeIntoCached(CachedFleetSelectionMessage, reader);
            }
            else
            {
                CachedFleetSelectionMessage = PlayLinkMessageFleetSelection.Deserialize(reader);
            }

            message = CachedFleetSelectionMessage;
            return true;
        }
        else if (messageType == PlayLinkMessageType.TimerUpdate)
        {
            if (this.CachedTimerUpdateMessage != null)
            {
                PlayLinkMessageTimerUpdate.DeserializeIntoCached(CachedTimerUpdateMessage, reader);
            }
            else
            {
                CachedTimerUpdateMessage = PlayLinkMessageTimerUpdate.Deserialize(reader);
            }

            message = CachedTimerUpdateMessage;
            return true;
        }

        // Any other message type leaves the reader unread and hands back null with false.
        message = null;
        return false;
    }
}
