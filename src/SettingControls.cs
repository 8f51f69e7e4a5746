/*
 * Shows the music and SFX levels received as text and enables or disables the buttons beside each.
 * Both settings screens register OnSettingsInfoReceived, where Texts[0] is the music value and
 * Texts[1] the SFX value.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SettingControls
{
    private const string OFF_LOC_KEY = "OptionScreen_Vibration_Off";
    private const string ON_LOC_KEY = "OptionScreen_Vibration_On";
    private const string MAX_LOC_KEY = "OptionScreen_Music_Max";

    [SerializeField] private Button MusicLeft;
    [SerializeField] private Button MusicRight;
    [SerializeField] private Button SFXLeft;
    [SerializeField] private Button SFXRight;

    public TextMeshProUGUI MusicValue;
    public TextMeshProUGUI SfxValue;


    public void OnSettingsInfoReceived(PlayLinkMessageText message)
    {
        // Matching is on exact strings. "0" shows the off term and disables the left button, and
        // "10" shows the max term and disables the right one. Any other string, such as "5", is
        // shown as is with both buttons enabled.
        switch (message.Texts[0])
        {
            case "0":
                MusicValue.text = I2.Loc.LocalizationManager.GetTermTranslation(OFF_LOC_KEY);
                MusicLeft.interactable = false;
                MusicRight.interactable = true;
                break;
            case "10":
                MusicValue.text = I2.Loc.LocalizationManager.GetTermTranslation(MAX_LOC_KEY);
                MusicLeft.interactable = true;
                MusicRight.interactable = false;
                break;
            default:
                MusicValue.text = message.Texts[0];
                MusicLeft.interactable = true;
                MusicRight.interactable = true;
                break;
        }

        // The SFX value follows the same rule with its own pair of buttons.
        switch (message.Texts[1])
        {
            case "0":
                SfxValue.text = I2.Loc.LocalizationManager.GetTermTranslation(OFF_LOC_KEY);
                SFXLeft.interactable = false;
                SFXRight.interactable = true;
                break;
            case "10":
                SfxValue.text = I2.Loc.LocalizationManager.GetTermTranslation(MAX_LOC_KEY);
                SFXLeft.interactable = true;
                SFXRight.interactable = false;
                break;
            default:
                SfxValue.text = message.Texts[1];
                SFXLeft.interactable = true;
                SFXRight.interactable = true;
                break;
        }
    }
}
