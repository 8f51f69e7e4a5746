/*
 * Sends a picked in-game message with a select sound and sets the main screen's messaging toggle
 * on, and shows or hides this panel by switching its own GameObject.
 */
using TMPro;
using ToolkitAudio;
using UnityEngine;
using static ToolkitAudio.SoundManager;

public class InGameMessagePanel : MonoBehaviour
{
    public InGameScreen MainScreen;

    public void OnMessageSelected(int messageId)
    {
        // The int is cast straight to EInGameMessage without a range check.
        MonoSingleton<InGameMessageManager>.Instance.SendInGameMessage((EInGameMessage)messageId);
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
        MainScreen.InGameMessagingToggle.isOn = true;
    }

    /// <summary>
    /// Returns the panel's new state: true if it was hidden and is now shown.
    /// </summary>
    public bool TogglePanel()
    {
        if (gameObject.activeSelf)
        {
            ClosePanel();
            return false;
        }
        else
        {
            OpenPanel();
            return true;
        }
    }
    public void OpenPanel()
    {
        gameObject.SetActive(true);
    }
    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }
}
