/*
 * Runs the game mode menu, where at most one of three panels (tutorial, campaign, couch versus) is
 * open and is chosen by its type name. Buttons in NonPvpButton are disabled whenever more than one
 * player is present, kept in step through the PlayerCount change event. After a button click every
 * entry in Buttons is disabled for about a second, then re-enabled by player count, except index
 * 3. Opening the versus panel disables its back button, which also blocks the application back
 * action until the panel is deselected.
 */
using System.Collections;
using ToolkitAudio;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;

public class GameModeScreen : MenuScreen
{
	private const string TutorialPanelTypeName = "TutorialPanel";
	private const string CampaignPanelTypeName = "CampaignPanel";
	private const string PlayerGameModePanelTypeName = "CouchVersusPanel";
	[SerializeField]
	private GameObject TutorialPanel;
	[SerializeField]
	private GameObject CampaignPanel;
	[SerializeField]
	private GameObject PlayerGameModePanel;
	[SerializeField]
	private Button[] NonPvpButton;
	[SerializeField]
	private Button[] Buttons;
	/// <summary>
	/// True from OnPanelSelected until OnPanelDeselected.
	/// </summary>
	private bool panelOpen;
	[SerializeField]
	private Button GameModePanelBackButton;

	public bool PanelOpen
	{
		get
		{
			return panelOpen;
		}
	}

	public override GameScreen ScreenType { get; } = GameScreen.Generic;
	public override GameGenericScreen GenericScreenType { get; }

	protected override void OnInit(object aParameter)
	{
		base.OnInit(aParameter);
		if (MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.MainMenu)
		{
			MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.PlayBackgroundVideo(EBackgroundVideo.MainMenu);
		}
		else
		{
			MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.ResumeBackGroundVideo();
		}
		TutorialPanel.SetActive(false);
		CampaignPanel.SetActive(false);
		PlayerGameModePanel.SetActive(false);
	}
	/// <summary>
	/// Blocks back while the panel back button is shown but disabled; before leaving, the versus
	/// panel's mode buttons are switched off.
	/// </summary>
	protected override bool OnApplicationBack()
	{
		if (GameModePanelBackButton.gameObject.activeSelf && !GameModePanelBackButton.IsInteractable())
		{
			return false;
		}
		if (PlayerGameModePanel.activeSelf)
		{
			PlayerGameModePanel.GetComponent<GameModePanel>().ToggleGameModeButtons(false);
		}
		return base.OnApplicationBack();
	}
	private void Start()
	{
		// With two or more players at start, the non-PvP buttons begin disabled.
		if (MonoSingleton<GameManager>.Instance.PlayerCount > 1)
		{
			for (int i = 0; i < NonPvpButton.Length; i++)
			{
				NonPvpButton[i].interactable = false;
			}
		}
		MonoSingleton<GameManager>.Instance.PlayerCount.OnValueChanged += PlayerCount_OnValueChanged;
	}
	private void OnDestroy()
	{
		MonoSingleton<GameManager>.Instance.PlayerCount.OnValueChanged -= PlayerCount_OnValueChanged;
	}
	private void PlayerCount_OnValueChanged(ObservablePropertyChangedEventArgs<int> property)
	{
		// Only real changes re-evaluate; the buttons are enabled for at most one player.
		if (property.Value != property.Previous)
		{
			for (int i = 0; i < NonPvpButton.Length; i++)
			{
				NonPvpButton[i].interactable = MonoSingleton<GameManager>.Instance.PlayerCount.Value <= 1;
			}
		}
	}
	/// <summary>
	/// Closes all three panels, re-enables the panel back button and dispatches OnMissionPanel with
	/// false.
	/// </summary>
	public override void OnPanelDeselected()
	{
		base.OnPanelDeselected();
		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnMissionPanel, false);
		TutorialPanel.SetActive(false);
		CampaignPanel.SetActive(false);
		PlayerGameModePanel.SetActive(false);
		panelOpen = false;
		GameModePanelBackButton.interactable = true;
	}
	public override void OnPanelSelected(string panelTypeName)
	{
		base.OnPanelSelected(panelTypeName);
		// An unknown name is logged and leaves the panels unchanged, but still marks a panel open
		// and dispatches OnMissionPanel with true.
		switch (panelTypeName)
		{
		case TutorialPanelTypeName:
			TutorialPanel.SetActive(true);
			CampaignPanel.SetActive(false);
			PlayerGameModePanel.SetActive(false);
			break;
		case CampaignPanelTypeName:
			TutorialPanel.SetActive(false);
			CampaignPanel.SetActive(true);
			PlayerGameModePanel.SetActive(false);
			break;
		case PlayerGameModePanelTypeName:
			TutorialPanel.SetActive(false);
			CampaignPanel.SetActive(false);
			PlayerGameModePanel.SetActive(true);
			break;
		default:
			Debug.LogErrorFormat("Unknown panel name: {0}", panelTypeName);
			break;
		}
		panelOpen = true;
		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnMissionPanel, true);
	}
	public override void OnButtonClicked(int menuIndex)
	{
		base.OnButtonClicked(menuIndex);
		StartCoroutine(MissionButtonsCooldown());
	}
	public void OnPlayerGameModePanelClicked(int menuIndex)
	{
		OnPanelClicked(PlayerGameModePanelTypeName, menuIndex);
		GameModePanelBackButton.interactable = false;
		MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
	}
	/// <summary>
	/// Waits until about one second of frame time has passed; index 3 is always re-enabled, the
	/// others only with fewer than two players.
	/// </summary>
	private IEnumerator MissionButtonsCooldown()
	{
		for (int j = 0; j < Buttons.Length; j++)
		{
			Buttons[j].interactable = false;
		}
		float timer = 0f;
		while (timer <= 1f)
		{
			timer += Time.deltaTime;
			if (timer >= 1f)
			{
				break;
			}
			yield return null;
		}
		for (int i = 0; i < Buttons.Length; i++)
		{
			if (i != 3)
			{
				Buttons[i].interactable = MonoSingleton<GameManager>.Instance.PlayerCount.Value < 2;
			}
			else
			{
				Buttons[i].interactable = true;
			}
		}
		yield break;
	}
	public override void OnBackButtonClicked()
	{
		if (PlayerGameModePanel.activeSelf)
		{
			PlayerGameModePanel.GetComponent<GameModePanel>().ToggleGameModeButtons(false);
		}
		base.OnBackButtonClicked();
	}
}
