/*
 * Online public/private choice screen that shows one of two sub-panels, game mode or player
 * search, according to the panel name PlayLink selects. On init it plays or resumes the menu
 * background video, hides both panels and fills player slot 0 with the local player's ID and
 * avatar. When back is pressed, it first collapses the game mode buttons if that panel is open.
 * Back is refused while the panel's back button is visible but not interactable. Deselecting hides
 * both panels again.
 */
using GarraRel.UI;
using I2.Loc;
using TMPro;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using ToolkitUI.Types;
using UnityEngine;
using UnityEngine.UI;

public class OnlinePublicPrivateScreen : MenuScreen
{
    private const string PlayerGameModePanelTypeName = "MultiplayerSelectMode";
    private const string SearchPlayerPanelTypeName = "SearchPlayerPanel";
    private const string SearchingForPlayerLocKey = "Menu_Vs_Online_Matchmaking_Searching";

    public override GameScreen ScreenType { get; } = GameScreen.Generic;

	public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.MultiplayerSelectPublicPrivate;

    [SerializeField] GameObject GameModePanel;
    [SerializeField] OnlineWaitingForAnOpponentPanel SearchPlayerPanel;
    [SerializeField] Button GameModePanelBackButton;
    
    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        if(ScreenManager.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.MainMenu)
            ScreenManager.Instance.PlayBackgroundVideo(EBackgroundVideo.MainMenu);
        else
            ScreenManager.Instance.ResumeBackGroundVideo();

        this.GameModePanel.SetActive(false);
        SearchPlayerPanel.gameObject.SetActive(false);
        // Slot 0 is the local player, so the panel must hold at least one entry. The avatar is
        // cast to Texture2D without a check.
        SearchPlayerPanel.PlayerInfoPanel[0].PlayerName.text = MonoSingleton<GameManager>.Instance.LocalPlayer.OnlineID;
        SearchPlayerPanel.PlayerInfoPanel[0].Avatar.texture = (Texture2D)MonoSingleton<GameManager>.Instance.LocalPlayer.Avatar;
    }

    protected override bool OnApplicationBack()
    {
        if(GameModePanel.activeSelf)
        {
            GameModePanel.GetComponent<GameModePanel>().ToggleGameModeButtons(false);
        }

        // Returning false reports the back action as not handled, so the base back input is never
        // sent.
        if (GameModePanelBackButton.gameObject.activeSelf && !GameModePanelBackButton.IsInteractable())//The player is in the middle of selecting an option, so I dont want him to go back from this screen
		{
            return false;
        }

        return base.OnApplicationBack();
    }
	
	void Start()
    {
        // Tells listeners that an online menu is open, the opposite of the false sent by the
        // local/online choice screen.
        EventManager.Instance.Dispatch(EGlobalEvent.OnOnlineMenu, true);
    }

    public override void OnPanelDeselected()
    {
        base.OnPanelDeselected();
        GameModePanel.SetActive(false);
        GameModePanel.GetComponent<GameModePanel>().ToggleGameModeButtons(false);
        SearchPlayerPanel.gameObject.SetActive(false);
    }

    public override void OnPanelSelected(string panelTypeName)
    {
        base.OnPanelSelected(panelTypeName);                
        // An unknown name only logs an error and leaves both panels as they were.
        switch (panelTypeName)
        {
            case SearchPlayerPanelTypeName:                
                SearchPlayerPanel.gameObject.SetActive(true);                
                GameModePanel.SetActive(false);
                break;
            case PlayerGameModePanelTypeName:                
                SearchPlayerPanel.gameObject.SetActive(false);                
                GameModePanel.SetActive(true);
                break;
            default:
                Debug.LogErrorFormat("Unknown panel name: {0}", panelTypeName);
                break;
        }
    }

    /// <summary>
    /// Forwards game mode panel clicks under the panel name that OnPanelSelected recognises.
    /// </summary>
    public void OnPlayerGameModePanelClicked(int menuIndex)
    {
        OnPanelClicked(PlayerGameModePanelTypeName, menuIndex);
    }

    public override void OnBackButtonClicked()
    {
        // The buttons are collapsed before the back input is sent, mirroring the device back path
        // in OnApplicationBack.
        if (GameModePanel.activeSelf)
        {
            GameModePanel.GetComponent<GameModePanel>().ToggleGameModeButtons(false);
        }
        base.OnBackButtonClicked();
    }
}
