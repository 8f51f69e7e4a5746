/*
 * Shows a yes/no confirmation dialog configured from an object array and reports the answer
 * through a bool callback. SetGenericPopupData fills the title, text, button visibility and labels
 * from fixed array positions. OnInit reads the input delay from index 9 and starts
 * DelaiStartInput, which keeps all three buttons non-interactable for that long. Yes and No both
 * hide the popup instantly before invoking the callback. On destroy, GameManager's campaign
 * confirm key is cleared for campaign popups not answered with Yes, or whenever the force-erase
 * flag is set.
 */
using System;
using System.Collections;
using TMPro;
using ToolkitAudio;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

public class GenericPopup : PopupScreen
{
    public override GamePopup PopupType { get; } = GamePopup.Generic;

    [SerializeField]
    private TextMeshProUGUI Title;

    [SerializeField]
    private TextMeshProUGUI TextContent;

    [SerializeField]
    private Button BtnNo;
    [SerializeField]
    private TextMeshProUGUI NoText;

    [SerializeField]
    private Button BtnYes;
    [SerializeField]
    private TextMeshProUGUI YesText;

    [SerializeField]
    private Button BtnBack;
    [SerializeField]
    private GameObject PNLPopupGO;

    /// <summary>
    /// Assigned only when index 2 holds a non-null value, so a null entry leaves any earlier
    /// callback in place.
    /// </summary>
    private Action<bool> callback;

    public string Text { get { return TextContent.text; } }

    private bool campaignPopup = false;
    /// <summary>
    /// Set only by OnYesClicked, so a campaign popup answered Yes keeps the campaign confirm key
    /// when destroyed.
    /// </summary>
    private bool dontEraseCurrentCampaignString = false;

    /// <summary>
    /// Read from index 11 and exposed read-only; nothing in this class acts on it.
    /// </summary>
    private bool doNotHide = false;
    public bool DoNotHide { get { return doNotHide; } }

    /// <summary>
    /// Read from index 12; when true, the key is cleared on destroy whatever the campaign flag or
    /// the answer.
    /// </summary>
    private bool forceEraseCurrentCampaignString = false;

    /// <summary>
    /// The text and buttons variable can be overidden when the popup is shown
    /// </summary>

    protected override void OnInit(object parameter)
    {
        // The parameter must be an object[] whose index 9 holds a boxed float; unboxing a boxed
        // int or double there throws InvalidCastException.
        object[] popupData = (object[])parameter;

        PNLPopupGO.SetActive(true);
        StartCoroutine(DelaiStartInput((float)popupData[9]));

        base.OnInit(this);


    }
    protected override bool OnApplicationBack()
    {
        // The device back action counts as answering No, so the callback receives false; like the
        // back button, only where back is allowed and once the input delay is over.
        if (BtnBack.gameObject.activeSelf && BtnBack.interactable)
        {
            OnNoClicked();
        }
        return true;
    }

    private void OnDestroy()
    {
        // For example, a campaign popup closed with No clears the key, one closed with Yes keeps
        // it, and a forced popup clears it either way.
        if ((campaignPopup && !dontEraseCurrentCampaignString) || forceEraseCurrentCampaignString)
            GameManager.Instance.CurrentCampaignConfirmPopupLocKey = string.Empty;
    }

    /// <summary>
    /// To avoid system clicks or accidental click from the user at the start of the popup, do not allow the buttons to be used during a short while.
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    public IEnumerator DelaiStartInput(float delay)
    {
        BtnNo.interactable=false;
        BtnYes.interactable=false;
        BtnBack.interactable = false ;

        // WaitForSecondsRealtime ignores Time.timeScale, so the delay still runs out while the
        // game is paused.
        yield return new WaitForSecondsRealtime(delay);

        BtnNo.interactable = true; 
        BtnYes.interactable = true; 
        BtnBack.interactable = true; 
    }
    public void OnYesClicked()
    {
        dontEraseCurrentCampaignString = true;

        // The popup is hidden first, then the callback runs, then the confirm sound plays.
        MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.HideInstant(EScreen.GenericPopup);
        if(callback==null)
        {
        }
        else
        {
            callback(true);
        }
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    public void OnNoClicked()
    {
        MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.HideInstant(EScreen.GenericPopup);
        if(callback==null)
        {
        }
        else
        {
            callback(false);
        }
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
    }

    /// <param name="parameter">(string:Title,string:Text,Action&lt;bool&gt;:callback,bool:YesItem,bool:NoItem,string:YesItemString,string:NoItemString,bool:BackAllowed,bool:Title exist?, float:InputDelay)</param>
    public void SetGenericPopupData(object parameter)
    {
        // Indices 0 to 8 are applied only when the array is long enough, but indices 10 to 12 are
        // read without a length check, so the array needs at least 13 entries.
        object[] popupData = (object[])parameter;

        if (Title != null && popupData.Length > 0)
        {
            Title.text = (string)popupData[0];
        }
        if (TextContent != null && popupData.Length > 1)
        {
            TextContent.text = (string)popupData[1];
        }

        if (popupData.Length > 2 && popupData[2] != null)
        {
            callback = (Action<bool>)popupData[2];
        }

        if (popupData.Length > 3)
        {
            BtnYes.gameObject.SetActive((bool)popupData[3]);
        }

        if (popupData.Length > 4)
        {
            BtnNo.gameObject.SetActive((bool)popupData[4]);
        }

        // The label is applied only when the button is visible after index 3 was applied, or as it
        // already was if the array is shorter.
        if (BtnYes.gameObject.activeSelf && popupData.Length > 5)
        {
            // A label of exactly "??" is replaced with the fixed text "OK" instead of being shown
            // as given.
            if ((string)popupData[5] == "??")
            {
                YesText.text = "OK";
            }
            else
            {
                YesText.text = (string)popupData[5];
            }
        }
        if (BtnNo.gameObject.activeSelf && popupData.Length > 6)
        {
            NoText.text = (string)popupData[6];
        }

        if (popupData.Length > 7)
        {
            BtnBack.gameObject.SetActive((bool)popupData[7]);
        }

        if (popupData.Length > 8)
        {
            Title.gameObject.SetActive((bool)popupData[8]);
        }

        campaignPopup = (bool)popupData[10];

        doNotHide = (bool)popupData[11];

        forceEraseCurrentCampaignString = (bool)popupData[12];
    }
}
