/*
 * Drives the fleet and skin picker: the player steps through five menu slots (four fleets with a
 * random slot in the middle) through OnChangeFleetIndex, which a horizontal swipe also calls,
 * picks a skin with toggles, and confirms by dragging a slider. A fleet change is not drawn here
 * but sent as a PlayLink message; the picture, name and skin toggles are redrawn by
 * Fleet_OnFleetInformationChanged when the subscribed player's fleet reports a change. Confirming
 * locks the controls and sets HasConfirmedFleet, and once both players have confirmed, cancel is
 * disabled. A confirmed random pick cycles ship images until StopRandomizingSequence is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarraRel.UI;
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;

public class FleetSelectionScreen : MenuScreen
{
	/// <summary>
	/// Number of real fleets; fleet indices run 0 to 3 and wrap at this bound in
	/// OnChangeFleetIndex.
	/// </summary>
	private const int k_FleetTypes = 4;
	[SerializeField]
	private Texture2D RandomFleetTexture;
	[SerializeField]
	private RawImage m_FleetImage;
	[SerializeField]
	private SmartSlider m_ConfirmSlider;
	[SerializeField]
	private Animator cancelBtnAnimator;
	[SerializeField]
	private Button cancelBtn;
	[SerializeField]
	private Button[] FleetArrowButtons;
	[SerializeField]
	private GameObject SkinPanel;
	[SerializeField]
	private Toggle[] m_SkinSelectionToggles;
	[SerializeField]
	private TimerView TimerView;
	[SerializeField]
	private GameObject StatsPanel;
	[SerializeField]
	private TextMeshProUGUI FleetName;
	/// <summary>
	/// Seconds each ship image stays up during the random cycle.
	/// </summary>
	[SerializeField]
	private float RandomizingSpeed = 0.1f;
	[SerializeField]
	private FleetMap FleetsData;
	[SerializeField]
	private Image[] Stats;
	[SerializeField]
	private GameObject RewardPanel;
	[SerializeField]
	private GameObject ImageRalrelia;
	[SerializeField]
	private GameObject ImageVallara;
	[SerializeField]
	private TextMeshProUGUI RewardText;
	/// <summary>
	/// Images cycled by StartRandomizingSequence; it reads indices 0 to 2, or 0 to 3 when the
	/// pirate fleet is unlocked.
	/// </summary>
	[SerializeField]
	private List<Texture2D> ShipSprites;
	/// <summary>
	/// Only touches that begin over this collider can become swipes.
	/// </summary>
	[SerializeField]
	private BoxCollider2D SwipeCollider;
	[SerializeField]
	private GameObject PanelBack;
	[SerializeField]
	private GameObject Loading;
	/// <summary>
	/// Running DisplayLoading coroutine, or null; the null check keeps a second indicator from
	/// starting while one is shown.
	/// </summary>
	private Coroutine loadingRoutine;
	private const string RalreliaRewardLoc = "RewardsScreen_Unlocked_HGC";
	private const string VallaraRewardLoc = "RewardsScreen_Unlocked_Uplay";
	private const string RandomLoc = "Menu_SelectFleet_RandomFleet";
	/// <summary>
	/// Skin currently shown; reset to 0 on a fleet change and taken from the fleet itself on
	/// redraw.
	/// </summary>
	private int SkinIndex;
	/// <summary>
	/// Position among five menu slots: fleets 0 and 1 sit at slots 0 and 1, slot 2 is random,
	/// fleets 2 and 3 sit at slots 3 and 4. Fleet 3, for example, is slot 4.
	/// </summary>
	private int indexInMenu;
	/// <summary>
	/// Fleet index saved on entering the random slot, used to choose the fleet when leaving it.
	/// </summary>
	private int previousIndex;
	/// <summary>
	/// True while the random slot is selected; confirming in this state starts the image cycle.
	/// </summary>
	private bool random;
	private bool randomizing;
	private bool ready;
	/// <summary>
	/// True while the confirm slider is held, which blocks swipes.
	/// </summary>
	private bool sliderPressed;
	/// <summary>
	/// Screen position where a swipe began; an x below zero means no swipe is being tracked.
	/// </summary>
	private Vector2 touchOrigin = -Vector2.one;
	private ENetworkGameState network;
	/// <summary>
	/// Set while toggles are changed in code so SelectSkin sends nothing.
	/// </summary>
	private bool m_DisableSendingStateChange;
	public bool Randomizing
	{
		get
		{
			return randomizing;
		}
	}
	public override GameScreen ScreenType
	{
		get
		{
			return MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value != ENetworkGameState.OfflineSinglePlayer ? GameScreen.MultiplayerSelectFleet : GameScreen.SelectFleet;
		}
	}
	/// <summary>
	/// Resets both players' confirmation, shows the timer only in multiplayer and the stats only in
	/// Clash at Sea, draws the current fleet, then waits one second before enabling the back
	/// button.
	/// </summary>
	private IEnumerator Start()
	{
		network = MonoSingleton<GameManager>.Instance.Battle.NetworkState;
		MonoSingleton<GameManager>.Instance.LocalPlayer.HasConfirmedFleet.Value = false;
		MonoSingleton<GameManager>.Instance.OtherPlayer.HasConfirmedFleet.Value = false;
		TimerView.transform.parent.gameObject.SetActive(ScreenType == GameScreen.MultiplayerSelectFleet);
		StatsPanel.SetActive(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea);
		MonoSingleton<GameManager>.Instance.OtherPlayer.HasConfirmedFleet.OnValueChanged += HasConfirmedFleet_OnValueChanged;
		UpdateStats(MonoSingleton<GameManager>.Instance.FleetStats);
		Fleet_OnFleetInformationChanged(MonoSingleton<GameManager>.Instance.CurrentFleet);
		UpdateLockedElements();
		yield return new WaitForSeconds(1f);
		PanelBack.GetComponentInChildren<Button>().interactable = true;
		yield break;
	}
	/// <summary>
	/// Locks cancel once the other player's confirmation completes the pair.
	/// </summary>
	private void HasConfirmedFleet_OnValueChanged(ObservablePropertyChangedEventArgs<bool> property)
	{
		if (BothPlayersReady())
		{
			cancelBtn.interactable = false;
		}
	}
	protected override void OnInit(object aParameter)
	{
		base.OnInit(aParameter);
		// Networked games follow player 0's fleet and offline games follow the fleet at PlayerId;
		// network is the value Start stores.
		if (network != ENetworkGameState.OfflineSinglePlayer)
		{
			Debug.Log(string.Format("Network state is {0}", network));
			Debug.Log(string.Format("Adding callback to player {0}", 0));
			MonoSingleton<GameManager>.Instance.Players[0].Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;
		}
		else
		{
			Debug.Log(string.Format("Network state is {0}", network));
			Debug.Log(string.Format("Adding callback to player {0}", MonoSingleton<GameManager>.Instance.PlayerId));
			MonoSingleton<GameManager>.Instance.Players[MonoSingleton<GameManager>.Instance.PlayerId].Fleet.OnFleetInformationChanged += Fleet_OnFleetInformationChanged;
		}
		// Offline with PlayerId 1, the back panel is hidden.
		if (MonoSingleton<GameManager>.Instance.PlayerId == 1 && MonoSingleton<GameManager>.Instance.Battle.NetworkState.Value == ENetworkGameState.OfflineSinglePlayer)
		{
			PanelBack.SetActive(false);
		}
		StartCoroutine(WaitAndChangeVideo());
		// Maps the fleet index to its menu slot by skipping slot 2, so fleet 2 becomes slot 3.
		indexInMenu = MonoSingleton<GameManager>.Instance.CurrentFleet.FleetIndex < 2 ? MonoSingleton<GameManager>.Instance.CurrentFleet.FleetIndex : (MonoSingleton<GameManager>.Instance.CurrentFleet.FleetIndex + 1);
		m_ConfirmSlider.OnDraggedToCompletion += ConfirmSlider_OnDraggedToCompletion;
		m_ConfirmSlider.onPointerDown += M_ConfirmSlider_onPointerDown;
		m_ConfirmSlider.onPointerUp += M_ConfirmSlider_onPointerUp;
	}
	/// <summary>
	/// After half a second, switches to the empty water video, or resumes it if it is already the
	/// current one.
	/// </summary>
	private IEnumerator WaitAndChangeVideo()
	{
		yield return new WaitForSeconds(0.5f);
		if (MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.GetCurrentBackgroundVideo() != EBackgroundVideo.EmptyWaterBackground)
		{
			MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.PlayBackgroundVideo(EBackgroundVideo.EmptyWaterBackground);
		}
		else
		{
			MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.ResumeBackGroundVideo();
		}
		yield break;
	}
	/// <summary>
	/// Holding the slider freezes fleet and skin controls so the choice cannot change mid-drag.
	/// </summary>
	private void M_ConfirmSlider_onPointerDown(SmartSlider obj)
	{
		sliderPressed = true;
		ForceFleetArrowsState(false);
		ForceSkinTogglesState(false);
	}
	private void M_ConfirmSlider_onPointerUp(SmartSlider obj)
	{
		sliderPressed = false;
		// Controls come back on release only if the drag did not finish confirming.
		if (!ready)
		{
			ForceFleetArrowsState(true);
			ForceSkinTogglesState(true);
		}
	}
	private void ForceFleetArrowsState(bool interactable)
	{
		for (int i = 0; i < FleetArrowButtons.Length; i++)
		{
			FleetArrowButtons[i].interactable = interactable;
		}
	}
	private void ForceSkinTogglesState(bool interactable)
	{
		for (int i = 0; i < m_SkinSelectionToggles.Length; i++)
		{
			m_SkinSelectionToggles[i].interactable = interactable;
		}
	}
	/// <summary>
	/// Completing the drag confirms: controls stay locked, the skin index goes to the base menu's
	/// button handler, and the local player is marked confirmed.
	/// </summary>
	private void ConfirmSlider_OnDraggedToCompletion(SmartSlider slider)
	{
		ready = true;
		ForceFleetArrowsState(false);
		ForceSkinTogglesState(false);
		MonoSingleton<SoundManager>.Instance.Play("Battle_Cube_Sfx_ViewToggle");
		OnButtonClicked(SkinIndex);
		cancelBtnAnimator.SetBool("Ready", true);
		MonoSingleton<GameManager>.Instance.LocalPlayer.HasConfirmedFleet.Value = true;
		if (BothPlayersReady())
		{
			cancelBtn.interactable = false;
		}
		// A random pick shows the cycling images until StopRandomizingSequence ends them.
		if (random)
		{
			StartCoroutine(StartRandomizingSequence());
		}
	}
	/// <summary>
	/// Restores the confirmed look without sound, message or setting HasConfirmedFleet.
	/// </summary>
	public void PlayerAlreadyReadyOnConnection()
	{
		ready = true;
		ForceFleetArrowsState(false);
		ForceSkinTogglesState(false);
		cancelBtnAnimator.SetBool("Ready", true);
	}
	/// <summary>
	/// Unlocks the controls and sends a Cancel ship-position message for the local player.
	/// </summary>
	public void OnCancel()
	{
		ready = false;
		ForceFleetArrowsState(true);
		ForceSkinTogglesState(true);
		cancelBtnAnimator.SetBool("Ready", false);
		MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.UpdateShipPosition, new PlayLinkMessageShipPosition
		{
			PlayerId = MonoSingleton<GameManager>.Instance.PlayerId,
			Type = EShipType.Cancel
		});
		MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Cancel");
	}
	/// <summary>
	/// Detaches the handlers added in Start and OnInit, choosing player indices by the stored
	/// network state.
	/// </summary>
	private void OnDestroy()
	{
		int playerId = MonoSingleton<GameManager>.Instance.PlayerId;
		if (network != ENetworkGameState.OfflineSinglePlayer)
		{
			MonoSingleton<GameManager>.Instance.Players[1].HasConfirmedFleet.OnValueChanged -= HasConfirmedFleet_OnValueChanged;
			Debug.Log(string.Format("Network state is {0}", network));
			Debug.Log(string.Format("Removing callback of player {0}", 0));
			MonoSingleton<GameManager>.Instance.Players[0].Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
		}
		else
		{
			MonoSingleton<GameManager>.Instance.Players[playerId != 0 ? 0 : 1].HasConfirmedFleet.OnValueChanged -= HasConfirmedFleet_OnValueChanged;
			Debug.Log(string.Format("Network state is {0}", network));
			Debug.Log(string.Format("Removing callback of player{0}", playerId));
			MonoSingleton<GameManager>.Instance.Players[playerId].Fleet.OnFleetInformationChanged -= Fleet_OnFleetInformationChanged;
		}
	}
	/// <summary>
	/// Turns one-finger horizontal swipes into fleet changes; a swipe to the right increases the
	/// index.
	/// </summary>
	private void Update()
	{
		int swipeDirection = 0;
		float swipeDelta = 0f;
		if (Input.touchCount > 0)
		{
			// Only the first touch is tracked.
			Touch touch = Input.touches[0];
			if (touch.phase == TouchPhase.Began)
			{
				Vector3 point = MonoSingleton<ToolkitUI.ScreenManagement.ScreenManager>.Instance.Camera.ScreenToWorldPoint(touch.position);
				Collider2D collider2D = Physics2D.OverlapPoint(point);
				if (SwipeCollider == collider2D)
				{
					touchOrigin = touch.position;
				}
			}
			else if (touch.phase == TouchPhase.Ended && touchOrigin.x >= 0f)
			{
				swipeDelta = touch.position.x - touchOrigin.x;
				// Clearing x ends tracking, so a later end phase without a new start on the
				// collider is ignored.
				touchOrigin.x = -1f;
				swipeDirection = swipeDelta > 0f ? 1 : -1;
			}
		}
		// A swipe must travel over 100 screen units and is ignored while cycling, confirmed or
		// holding the slider. Example: origin x 300 and end x 450 give delta 150, so the index
		// increases.
		if (swipeDirection != 0 && Math.Abs(swipeDelta) > 100f && !randomizing && !ready && !sliderPressed)
		{
			OnChangeFleetIndex(swipeDirection > 0);
		}
	}
	/// <summary>
	/// Moves one menu slot and sends the resulting fleet index; the picture for a real fleet is not
	/// set here.
	/// </summary>
	public void OnChangeFleetIndex(bool increase)
	{
		// Shows the loading indicator unless one is already running.
		if (loadingRoutine == null)
		{
			loadingRoutine = StartCoroutine(DisplayLoading());
		}
		Player localPlayer = MonoSingleton<GameManager>.Instance.LocalPlayer;
		int fleetIndex = localPlayer.Fleet.FleetIndex;
		int skinIndex = 0;
		// Slots wrap: past 4 goes to 0, below 0 goes to 4.
		indexInMenu += increase ? 1 : -1;
		if (indexInMenu > 4)
		{
			indexInMenu = 0;
		}
		else if (indexInMenu < 0)
		{
			indexInMenu = 4;
		}
		// Slot 2 is random: saves the current fleet and shows the random image and name, hiding
		// skins, stats and rewards.
		if (indexInMenu == 2)
		{
			previousIndex = fleetIndex;
			skinIndex = 0;
			m_FleetImage.texture = RandomFleetTexture;
			SkinPanel.SetActive(false);
			StatsPanel.SetActive(false);
			FleetName.text = LocalizationManager.GetTermTranslation(RandomLoc);
			SetRewardPanel(false, RewardCategory.Freebies);
			random = true;
		}
		else
		{
			// Leaving random picks a neighbour of the saved fleet. Saved fleet 1 sits left of
			// random, so moving right gives fleet 2 and moving left returns to fleet 1 and redraws
			// it; saved fleet 2 is the mirror case.
			if (random)
			{
				if (previousIndex == 1)
				{
					if (increase)
					{
						fleetIndex++;
					}
					else
					{
						fleetIndex = previousIndex;
						Fleet_OnFleetInformationChanged(MonoSingleton<GameManager>.Instance.CurrentFleet);
					}
				}
				else if (previousIndex == 2)
				{
					if (!increase)
					{
						fleetIndex--;
					}
					else
					{
						fleetIndex = previousIndex;
						Fleet_OnFleetInformationChanged(MonoSingleton<GameManager>.Instance.CurrentFleet);
					}
				}
			}
			else
			{
				// Between real fleets the index simply steps by one.
				fleetIndex += increase ? 1 : -1;
			}
			random = false;
			StatsPanel.SetActive(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea);
		}
		// Fleet indices wrap within 0 to 3; fleet 3 stepping up gives 4, which becomes 0.
		if (fleetIndex >= k_FleetTypes)
		{
			fleetIndex = 0;
		}
		else if (fleetIndex < 0)
		{
			fleetIndex = 3;
		}
		MonoSingleton<SoundManager>.Instance.Play(increase ? "Battle_Cube_Sfx_Ship_Rotate_01" : "Battle_Cube_Sfx_Ship_Rotate_02");
		SkinIndex = 0;
		// The message carries the random flag and skin 0 for the chosen fleet.
		MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.UpdateFleetSelection, new PlayLinkMessageFleetSelection
		{
			PlayerId = localPlayer.Id,
			FleetIndex = fleetIndex,
			SkinIndex = skinIndex,
			IsRandom = random
		});
	}
	/// <summary>
	/// Shows the chosen skin's picture at once and sends the selection; returns early while toggles
	/// are being set in code.
	/// </summary>
	public void SelectSkin(int skinIndex)
	{
		if (m_DisableSendingStateChange)
		{
			return;
		}
		if (loadingRoutine == null)
		{
			loadingRoutine = StartCoroutine(DisplayLoading());
		}
		Player localPlayer = MonoSingleton<GameManager>.Instance.LocalPlayer;
		SkinIndex = skinIndex;
		// Looks up skins for the current fleet through the fleet map, so skinIndex must lie within
		// that fleet's skin list.
		SkinData skinData = FleetsData[(EFleetType)(byte)MonoSingleton<GameManager>.Instance.CurrentFleet.FleetIndex].SkinData;
		m_FleetImage.texture = skinData.FleetSkins[SkinIndex].FleetSelectionTexture;
		MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.UpdateFleetSelection, new PlayLinkMessageFleetSelection
		{
			PlayerId = localPlayer.Id,
			FleetIndex = localPlayer.Fleet.FleetIndex,
			SkinIndex = skinIndex
		});
		// Hides the reward panel only for an unlocked skin; a locked skin leaves the panel as it
		// was.
		if (!m_SkinSelectionToggles[skinIndex].GetComponent<SkinToggle>().isLocked)
		{
			SetRewardPanel(false, RewardCategory.Freebies);
		}
		MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
	}
	/// <summary>
	/// Redraws name, picture and skin toggles from a fleet; toggle icons come from that fleet's
	/// skins in order, and only the toggle at the fleet's skin index is switched on.
	/// </summary>
	private void Fleet_OnFleetInformationChanged(Fleet fleet)
	{
		SkinIndex = fleet.SkinIndex;
		SkinData skinData = FleetsData[(EFleetType)(byte)fleet.FleetIndex].SkinData;
		FleetName.text = LocalizationManager.GetTranslation(FleetsData[(EFleetType)(byte)fleet.FleetIndex].FleetNameLocKey, null);
		m_FleetImage.texture = skinData.FleetSkins[SkinIndex].FleetSelectionTexture;
		// Guard keeps SelectSkin from sending messages while isOn is set below.
		m_DisableSendingStateChange = true;
		for (int i = 0; i < m_SkinSelectionToggles.Length; i++)
		{
			m_SkinSelectionToggles[i].GetComponentInChildren<Image>(true).sprite = skinData.FleetSkins[i].SelectionIcon;
			m_SkinSelectionToggles[i].isOn = (i == SkinIndex);
		}
		m_DisableSendingStateChange = false;
	}
	/// <summary>
	/// True only when players 0 and 1 have both confirmed.
	/// </summary>
	private bool BothPlayersReady()
	{
		Player[] players = MonoSingleton<GameManager>.Instance.Players;
		return players[0].HasConfirmedFleet && players[1].HasConfirmedFleet;
	}
	/// <summary>
	/// Sets the horizontal scale of the first three stat bars to the first three values, so 0.5
	/// draws a half-length bar; both arrays need at least three entries.
	/// </summary>
	public void UpdateStats(float[] stats)
	{
		for (int i = 0; i < 3; i++)
		{
			Vector3 localScale = Stats[i].rectTransform.localScale;
			localScale.x = stats[i];
			Stats[i].rectTransform.localScale = localScale;
		}
	}
	/// <summary>
	/// Applies lock states to the first three skin toggles in order.
	/// </summary>
	public void SetSkinTogglesLockState(bool[] togglesStates)
	{
		for (int i = 0; i < 3; i++)
		{
			m_SkinSelectionToggles[i].GetComponent<SkinToggle>().SetLockedState(togglesStates[i]);
		}
	}
	/// <summary>
	/// Showing the panel disables the confirm slider. Ralrelia and Uplay each show their own image
	/// and text; other categories show the panel with images and text unchanged. Hiding clears both
	/// images and the text.
	/// </summary>
	public void SetRewardPanel(bool active, RewardCategory reward)
	{
		m_ConfirmSlider.interactable = !active;
		RewardPanel.SetActive(active);
		if (active)
		{
			if (reward != RewardCategory.Ralrelia)
			{
				if (reward == RewardCategory.Uplay)
				{
					ImageRalrelia.SetActive(false);
					ImageVallara.SetActive(true);
					RewardText.text = LocalizationManager.GetTermTranslation(VallaraRewardLoc);
				}
			}
			else
			{
				ImageRalrelia.SetActive(true);
				ImageVallara.SetActive(false);
				RewardText.text = LocalizationManager.GetTermTranslation(RalreliaRewardLoc);
			}
		}
		else
		{
			ImageRalrelia.SetActive(false);
			ImageVallara.SetActive(false);
			RewardText.text = string.Empty;
		}
	}
	/// <summary>
	/// Reads four unlock flags from the current fleet: a true first flag shows the fleet's unlock
	/// reward and hides skins; otherwise flags 1 to 3 lock the three skin toggles, and the reward
	/// panel appears only if the shown skin is locked.
	/// </summary>
	public void UpdateLockedElements()
	{
		Fleet currentFleet = MonoSingleton<GameManager>.Instance.CurrentFleet;
		if (currentFleet.FleetUnlockInformations[0])
		{
			SetRewardPanel(true, currentFleet.FleetUnlockRequirement);
			SkinPanel.SetActive(false);
		}
		else
		{
			SkinPanel.SetActive(true);
			SetSkinTogglesLockState(new bool[]
			{
				currentFleet.FleetUnlockInformations[1],
				currentFleet.FleetUnlockInformations[2],
				currentFleet.FleetUnlockInformations[3]
			});
			if (m_SkinSelectionToggles[SkinIndex].GetComponent<SkinToggle>().isLocked)
			{
				SetRewardPanel(true, MonoSingleton<GameManager>.Instance.CurrentFleet.SkinUnlockRequirement);
			}
			else
			{
				SetRewardPanel(false, RewardCategory.Freebies);
			}
		}
	}
	/// <summary>
	/// Locks every control including cancel and back, then cycles ship images until randomizing is
	/// cleared.
	/// </summary>
	public IEnumerator StartRandomizingSequence()
	{
		ForceFleetArrowsState(false);
		ForceSkinTogglesState(false);
		cancelBtn.interactable = false;
		PanelBack.GetComponentInChildren<Button>().interactable = false;
		randomizing = true;
		int fleetIndex = 0;
		while (randomizing)
		{
			m_FleetImage.texture = ShipSprites[fleetIndex];
			fleetIndex++;
			// Wraps after image 3 with the pirate fleet unlocked and after image 2 without it;
			// without it the order is 0, 1, 2, 0.
			if (MonoSingleton<GameManager>.Instance.CurrentFleet.PirateFleetUnlocked && fleetIndex > 3)
			{
				fleetIndex = 0;
			}
			else if (!MonoSingleton<GameManager>.Instance.CurrentFleet.PirateFleetUnlocked && fleetIndex > 2)
			{
				fleetIndex = 0;
			}
			yield return new WaitForSeconds(RandomizingSpeed);
		}
		yield break;
	}
	/// <summary>
	/// Ends the random cycle, restores cancel, back and stats, and maps the given fleet to its menu
	/// slot.
	/// </summary>
	public void StopRandomizingSequence(int aFleetIndex, int aSkinIndex)
	{
		// Also stops the loading coroutine, so its indicator is hidden and cleared here.
		StopAllCoroutines();
		Loading.SetActive(false);
		loadingRoutine = null;
		Fleet localPlayerFleet = MonoSingleton<GameManager>.Instance.LocalPlayer.Fleet;
		randomizing = false;
		random = false;
		cancelBtn.interactable = true;
		PanelBack.GetComponentInChildren<Button>().interactable = true;
		StatsPanel.SetActive(MonoSingleton<GameManager>.Instance.Battle.GameMode == EGameMode.ClashAtSea);
		if (aFleetIndex < 2)
		{
			indexInMenu = aFleetIndex;
		}
		else
		{
			indexInMenu = aFleetIndex + 1;
		}
		// Redraws only when the given fleet and skin match the local fleet's current values.
		if (aFleetIndex == localPlayerFleet.FleetIndex && aSkinIndex == localPlayerFleet.SkinIndex)
		{
			Fleet_OnFleetInformationChanged(localPlayerFleet);
		}
	}
	public void ToggleBackButton(bool active)
	{
		PanelBack.SetActive(active);
	}
	/// <summary>
	/// Shows the loading indicator for half a second, then clears loadingRoutine so the next change
	/// can show it again.
	/// </summary>
	private IEnumerator DisplayLoading()
	{
		Loading.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		Loading.SetActive(false);
		loadingRoutine = null;
		yield break;
	}
}
