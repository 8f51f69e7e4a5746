/*
 * Full-screen counterpart of the pause settings popup, with the same SettingControls display and
 * requests. Each message identifies the screen by ScreenType Generic and GenericScreenType
 * Settings instead of a popup. The first request waits 0.5 seconds.
 */
using System.Collections;
using TMPro;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;

public class SettingsScreen : MenuScreen
{
	[SerializeField] private SettingControls Controls;

	public override GameScreen ScreenType => GameScreen.Generic;
	public override GameGenericScreen GenericScreenType => GameGenericScreen.Settings;

	protected override void OnInit(object aParameter)
	{
		base.OnInit(aParameter);
		StartCoroutine(WaitForScreenSpawn());

		// The listener added here is removed in OnDestroy with the same Controls method.
		EventManager.Instance.AddListener<PlayLinkMessageText>(EGlobalEvent.OnTextMessageReceived, Controls.OnSettingsInfoReceived);
	}

	private IEnumerator WaitForScreenSpawn()
	{
		yield return new WaitForSeconds(0.5f);
		// MenuIndex -1 asks for the current music and SFX values, which come back as the text
		// message handled by Controls.
		PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { ScreenType = ScreenType, GenericScreenType = GenericScreenType, MenuIndex = -1 });
	}

	private void OnDestroy()
	{
		EventManager.Instance.RemoveListener<PlayLinkMessageText>(EGlobalEvent.OnTextMessageReceived, Controls.OnSettingsInfoReceived);
	}

    /// <summary>
    /// MenuIndex 0, 1 and 2 select music, SFX and vibration, with the direction passed as
    /// DoNotSubmit.
    /// </summary>
    public void MoveMusic(bool increment)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { ScreenType = ScreenType, GenericScreenType = GenericScreenType, MenuIndex = 0, DoNotSubmit = increment });
    }

    public void MoveSfx(bool increment)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { ScreenType = ScreenType, GenericScreenType = GenericScreenType, MenuIndex = 1, DoNotSubmit = increment });
    }

    public void MoveVibration(bool increment)
    {
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuUpdateRequest, new PlayLinkMessageMenuSelection() { ScreenType = ScreenType, GenericScreenType = GenericScreenType, MenuIndex = 2, DoNotSubmit = increment });
    }
}
