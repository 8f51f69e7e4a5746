/*
 * Shows a localized in-game message on this object for a fixed time and then hides it. The message
 * id is mapped to a term by InGameMessageManager and translated, and a timer coroutine then calls
 * HideMessage. Only one message shows at a time; requests made while one is showing are dropped,
 * not queued.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using ToolkitEvent;
using UnityEngine;
using GarraRel.UI;

public class InGameMessageDisplay : MonoBehaviour
{
    public TextMeshProUGUI MessageText;
    
    Coroutine MessageCoroutine;
    public Player Player { get; private set; }

    public void Init( Player player )
    {
        Player = player;
    }
    
    public void ShowMessage (EInGameMessage message) 
    {
        if (MessageCoroutine == null)
        {
            gameObject.SetActive(true);
            MessageText.text = LocalizationManager.GetTermTranslation(MonoSingleton<InGameMessageManager>.Instance.IGMessageMap[message]);
            MessageCoroutine = StartCoroutine(MessageDelay());
        }
    }

    public void HideMessage ()
    {
        gameObject.SetActive(false);
        if (MessageCoroutine != null)
        {
            StopCoroutine(MessageCoroutine);
            MessageCoroutine = null;
        }
    }

    IEnumerator MessageDelay () 
    {
        yield return new WaitForSeconds(InGameMessageManager.MAX_MESSAGE_LENGHT);
        HideMessage();
    }
}
