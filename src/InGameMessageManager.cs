/*
 * Shows in-game messages on the matching player's display, and sends local ones to the other side
 * through PlayLinkManager, tagged with the local player's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMessageManager : MonoSingleton<InGameMessageManager>
{
    public const float MAX_MESSAGE_LENGHT = 3f;
	public IGMessageMap IGMessageMap;

	public void ReceiveMessage(EInGameMessage message, int playerSide)
	{
		var display = GetDisplay(playerSide);
	    display.ShowMessage(message);
	}
	
	public void SendInGameMessage(EInGameMessage message)
	{
	    MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.InGameMessage, new PlayLinkMessageInGameMessage() {
	        InGameMessage = message,
            PlayerSide = MonoSingleton<GameManager>.Instance.PlayerId,
	    });
	}

	public void DismissMessage(int playerSide)
	{
	}

	public void DismissMessageInstant(int playerSide)
	{
	}

	InGameMessageDisplay GetDisplay(int playerSide)
	{
	    int side = 0;
        // Sides are mirrored for player 1: with PlayerId 1, side 0 maps to view 1 and side 1 to
        // view 0; for any other id the side is used as is.
        if (MonoSingleton<GameManager>.Instance.PlayerId == 1)
        {
            side = 1 - playerSide;
        }
        else
        {
            side = playerSide;
        }

        var playerView = MonoSingleton<GameManager>.Instance.BattleView.GetPlayerViewById(side);
		return playerView.GetInGameMessageDisplay();
	}
}
