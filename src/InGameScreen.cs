/*
 * Drives the in-game HUD screen: it switches between the ship-placement view and the battle view
 * according to the battle's turn state, plays a prepared video, and shows or hides a look-at-TV
 * overlay on global events. OnInit prepares the video, initializes both views, picks the visible
 * view from the current turn state and subscribes to turn-state and player-turn changes. Start
 * registers the overlay listeners and keeps the device awake, and OnDestroy undoes each of these.
 * Pause requests, whether from the HUD buttons or the back action, are sent as a PlayLink Options
 * input, with the pause buttons disabled for one second.
 */
using System.Collections;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using ToolkitUI.ScreenManagement;
using ToolkitEvent;
using ToolkitAudio;
using TMPro;

public class InGameScreen : MenuScreen
{
	[SerializeField] private InGameBattleView m_BattleView;
	[SerializeField] private InGamePlaceShipsView m_PlaceShipsView;

	[SerializeField] private GameObject LookAtTVScreen;
	[SerializeField] private TextMeshProUGUI LookAtTVScreenText;

	[SerializeField] private Animator HudControler;

    [SerializeField] private InGameMessagePanel InGameMessagePanel;
    public Toggle InGameMessagingToggle;

	// pause buttons in hud
    [SerializeField] private Button[] PauseButtons;

	[SerializeField] private VideoPlayer videoPlayer;

	public override GameScreen ScreenType => GameScreen.ClassicBattle;

	private const string lookAtTVLocKey = "Popup_LookAtTV";
	private const string attackIncomingLocKey = "Popup_Messaging_IncomingAttack_Title";

	/// <summary>
	/// True from OnInit until prepareCompleted fires, so OnDestroy knows whether the handler is
	/// still attached and must be removed.
	/// </summary>
	private bool preparingVideo;
	
	public InGameBattleView Battle => m_BattleView;
	public InGamePlaceShipsView PlaceShips => m_PlaceShipsView;
	
	private void Start()
	{
		ScreenManager.Instance.GetComponent<AspectRatioForcer>().AdjustAspectRatio();
		
		EventManager.Instance.AddListener(EGlobalEvent.OnShowLookAtTVPopup, OnShowLookAtTVScreen);
		EventManager.Instance.AddListener(EGlobalEvent.OnHideLookAtTVPopup, OnHideLookAtTVScreen);

		// Keeps the device awake while this screen exists; OnDestroy restores the system setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

	protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);

        videoPlayer.Prepare();
		videoPlayer.prepareCompleted += VideoPlayer_prepareCompleted;
		// Cleared again by VideoPlayer_prepareCompleted.
		preparingVideo = true;

		m_BattleView.Initialize();
		m_PlaceShipsView.Initialize();

		var gameManager = GameManager.Instance;

		// PlayerId 1 is treated as the second player. The animator flag is only ever set to true
		// here.
		if (gameManager.PlayerId == 1)
			HudControler.SetBool("IsP2", true);

		// Both the normal and the campaign placement states count as placing, so the same view
		// choice is made here and in TurnState_OnValueChanged.
		var isPlacingState = gameManager.Battle.TurnState.Value == ETurnState.PlaceShip || gameManager.Battle.TurnState.Value == ETurnState.CampaignPlaceShip;

		m_BattleView.gameObject.SetActive(!isPlacingState);
		m_PlaceShipsView.gameObject.SetActive(isPlacingState);

		// Both handlers are removed in OnDestroy.
		gameManager.Battle.TurnState.OnValueChanged += TurnState_OnValueChanged;
		gameManager.Battle.PlayerTurn.OnValueChanged += PlayerTurn_OnValueChanged;
    }

	/// <summary>
	/// Runs once: it clears the flag and unsubscribes itself, so OnDestroy does not unsubscribe a
	/// second time.
	/// </summary>
	private void VideoPlayer_prepareCompleted(VideoPlayer source)
	{
		preparingVideo = false;
		source.Play();
		source.prepareCompleted -= VideoPlayer_prepareCompleted;
	}

	/// <summary>
	/// Returns true only when the back action is consumed by opening the pause menu. When a pause
	/// popup is already open, it defers to the base handling but still returns false.
	/// </summary>
	protected override bool OnApplicationBack()
	{
		HelpPopup helpPopup = ScreenManager.Instance.GetScreen<HelpPopup>(EScreen.HelpPopup);
		GenericPopup genericPopup = ScreenManager.Instance.GetScreen<GenericPopup>(EScreen.GenericPopup);
		PausePopup pausePopup = ScreenManager.Instance.GetScreen<PausePopup>(EScreen.PausePopup);

		if (pausePopup)
		{
			base.OnApplicationBack();
		}
		else if (helpPopup == null && genericPopup == null &&
		    CachingManager.Instance.PreviousGameStateMessage.Popup != GamePopup.InGameConfirm &&
		    !GameManager.Instance.RandomizingTurn)
		{
			// Reads the first two pause buttons, so the array needs at least two entries. While
			// ButtonCooldown has them disabled, the back press is not consumed.
			if (PauseButtons[0].interactable || PauseButtons[1].interactable)
			{
				OnPauseButtonClicked();
				return true;
			}
		}

		return false;
	}

	private void Update()
    {
		// On a press, each touch is checked in turn. The first touch that is not over UI, or that
		// comes while nothing is selected or while the selection is not tagged "InGameMessaging",
		// turns the messaging toggle on and ends the loop.
		if (Input.GetMouseButtonDown(0))
		{
			// Check for any touches on the screen
			if (Input.touches.Count() > 0)
			{
				for(int i = 0; i < Input.touches.Count(); i++)
				{
					Vector3 inputPosition = Input.touches[i].position;
					var vec = ScreenManager.Instance.Camera.ScreenToWorldPoint(inputPosition);
					var hit = Physics2D.Raycast(vec, Vector2.zero);

					bool over = UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.touches[i].fingerId);
					var selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

					if (!over || selected == null || selected.tag != "InGameMessaging")
                    {
						InGameMessagingToggle.isOn = true;
						break;
                    }
				}
			}
		}
	}
	
    /// <summary>
    /// GameManager may already be gone during teardown, so the turn handlers are only removed when
    /// it still exists.
    /// </summary>
    private void OnDestroy()
    {
	    var gameManager = GameManager.Instance;

	    if (gameManager != null)
	    {
		    gameManager.Battle.TurnState.OnValueChanged -= TurnState_OnValueChanged;
		    gameManager.Battle.PlayerTurn.OnValueChanged -= PlayerTurn_OnValueChanged;
	    }
	    
	    EventManager.Instance.RemoveListener(EGlobalEvent.OnShowLookAtTVPopup, OnShowLookAtTVScreen);
		EventManager.Instance.RemoveListener(EGlobalEvent.OnHideLookAtTVPopup, OnHideLookAtTVScreen);

        Screen.sleepTimeout = SleepTimeout.SystemSetting;

		// Only unsubscribes if the video never finished preparing, because the completion handler
		// otherwise removes itself.
		if (preparingVideo)
			videoPlayer.prepareCompleted -= VideoPlayer_prepareCompleted;
    }
	
    /// <summary>
    /// Exactly one of the two views is active: the placement view during either placement state,
    /// and the battle view otherwise.
    /// </summary>
    private void TurnState_OnValueChanged(ObservablePropertyChangedEventArgs<ETurnState> property)
    {
	    m_BattleView.gameObject.SetActive(property.Value != ETurnState.PlaceShip &&
	                                      property.Value != ETurnState.CampaignPlaceShip);
	    m_PlaceShipsView.gameObject.SetActive(property.Value == ETurnState.PlaceShip ||
	                                          property.Value == ETurnState.CampaignPlaceShip);
    }

    private void PlayerTurn_OnValueChanged(ObservablePropertyChangedEventArgs<EPlayerTurn> property)
    {
	    // A change to None is ignored. OnTurnBegin carries the new turn value and is only sent
	    // when that value differs from the previous one.
	    if (property.Value == EPlayerTurn.None) return;

	    if (property.Previous != property.Value) 
	    {
		    EventManager.Instance.Dispatch(EGlobalEvent.OnTurnBegin, property.Value);
	    }
    }

    public void OnQuestionButtonClicked()
    {
        ScreenManager.Instance.Show(EScreen.HelpPopup);
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    public void OnEmoteButtonClicked()
    {
        // TogglePanel's result is taken as whether the messaging panel is now open.
        var panelOpen = InGameMessagePanel.TogglePanel();

        if (!panelOpen && (GameManager.Instance.PlayerId + 1) == (byte)GameManager.Instance.Battle.PlayerTurn.Value)
        {
	        m_BattleView.SetTargetPanel(true);
        }
        else
        {
	        m_BattleView.SetTargetPanel(false);
        }

        // The target panel shows only while messaging is closed and it is the local player's turn.
        // For example, PlayerId 0 matches a PlayerTurn whose byte value is 1.
        m_BattleView.SetTargetPanel(!panelOpen && (GameManager.Instance.PlayerId + 1) == (byte)GameManager.Instance.Battle.PlayerTurn.Value);

        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
    }
    
    

	/// <summary>
	/// All pause buttons are disabled for one second, then an Options input press is sent over
	/// PlayLink.
	/// </summary>
	public void OnPauseButtonClicked()
    {
		StartCoroutine(ButtonCooldown(PauseButtons, 1));
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.PlayerInputPress,
            new PlayLinkMessageInput(){ InputType = InControl.InputControlType.Options });
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
    }

    private void OnShowLookAtTVScreen()
    {
	    // The guard plays the turn sound only when the overlay is not already showing.
	    if (!LookAtTVScreen.activeSelf)
	    {
			SoundManager.Instance.Play("Battle_UI_Sfx_TurnStart_Player_01");
		    LookAtTVScreen.SetActive(true);

		    // Uses the look-at-TV text when it is the local player's turn (Id + 1 equals the
		    // turn's byte value) and the incoming-attack text otherwise.
		    LookAtTVScreenText.text = GameManager.Instance.LocalPlayer.Id + 1 ==
		                              (byte)GameManager.Instance.Battle.PlayerTurn.Value
			    ? LocalizationManager.GetTermTranslation(lookAtTVLocKey)
			    : LocalizationManager.GetTermTranslation(attackIncomingLocKey);
	    }

	}

    private void OnHideLookAtTVScreen()
    {
        LookAtTVScreen.SetActive(false);
    }

    /// <summary>
    /// WaitForSecondsRealtime lets the cooldown finish even while Time.timeScale is 0. Afterwards
    /// every button in the array is re-enabled, whatever its state was before.
    /// </summary>
    IEnumerator ButtonCooldown(Button[] buttons, float delay)
    {
        for(int i=0; i < buttons.Length; i++)
        {
            buttons[i].interactable = false;
        }
        yield return new WaitForSecondsRealtime(delay);
        for(int i=0; i < buttons.Length; i++)
        {
            buttons[i].interactable = true;
        }
    }
}
