/*
 * Pause-menu settings popup that requests the current audio values and forwards music, SFX and
 * vibration changes as menu update requests tagged with the PauseSettings popup. Replies arrive as
 * text message events and are drawn by the shared SettingControls.
 */
using System.Collections;
using ToolkitEvent;
using UnityEngine;

public class SettingsPopup : PopupScreen
{
    [SerializeField] private SettingControls Controls;

    public override GamePopup PopupType => GamePopup.PauseSettings;

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        StartCoroutine(WaitForScreenSpawn());

        EventManager.Instance.AddListener<PlayLinkMessageText>(EGlobalEvent.OnTextMessageReceived, Controls.OnSettingsInfoReceived);
    }

    protected override bool OnApplicationBack()
    {
        // Back always goes through the back-button path and is reported as handled.
        OnBackButtonClicked();

        return true;
    }

    private IEnumerator WaitForScreenSpawn()
    {
        // After 0.2 seconds, MenuIndex -1 requests the current values rather than a change.
        yield return new WaitForSeconds(0.2f);
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { Popup = GamePopup.PauseSettings, MenuIndex = -1 });
    }

    private void OnDestroy()
    {
        EventManager.Instance.RemoveListener<PlayLinkMessageText>(EGlobalEvent.OnTextMessageReceived, Controls.OnSettingsInfoReceived);
    }

    /// <summary>
    /// Music, SFX and vibration use MenuIndex 0, 1 and 2, and the increment flag travels as
    /// DoNotSubmit.
    /// </summary>
    public void MoveMusic(bool increment)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { Popup = GamePopup.PauseSettings, MenuIndex = 0, DoNotSubmit = increment });
    }

    public void MoveSfx(bool increment)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { Popup = GamePopup.PauseSettings, MenuIndex = 1, DoNotSubmit = increment });
    }

    public void MoveVibration(bool increment)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { Popup = GamePopup.PauseSettings, MenuIndex = 2, DoNotSubmit = increment });
    }
}
