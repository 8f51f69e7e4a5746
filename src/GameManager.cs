/*
 * Receives PlayLink messages, routes each one by type to a handler, and keeps the match state
 * those handlers share: the local player id, the two Player slots, the current Battle and a set of
 * flags. Init subscribes to disconnects, incoming messages, screen hides, network-state changes
 * and profile editing. OnDestroy unsubscribes from the PlayLink, screen and profile events.
 * Handlers that depend on the UI run as coroutines and wait until the profile is set, the battle
 * view exists or its grids are ready, so early messages are applied later rather than dropped. A
 * network-state change reassigns the local id and may swap the two Player slots. For that reason
 * many handlers mirror a message's player id as 1 - id in Remote state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Core;

using I2.Loc;
using ToolkitEvent;
using ToolkitUI;
using ToolkitUI.ScreenManagement;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

/// <summary>
/// Configures and manages the game
/// </summary>
[Dependency(typeof(PlayLinkManager))]
public class GameManager : MonoSingleton<GameManager>
{

	#region Constants & Readonly

	// Sound arrays
	public static readonly string[] missSoundArray =
	{
		"Battle_Cube_Sfx_Miss_01",
		"Battle_Cube_Sfx_Miss_02",
		"Battle_Cube_Sfx_Miss_03",
		"Battle_Cube_Sfx_Miss_04",
		"Battle_Cube_Sfx_Miss_05"
	};
	/// <summary>
	/// Picked by name when a hidden cell is revealed. Like the other sound tables, it holds only
	/// asset names.
	/// </summary>
	public static readonly string[] revealSoundArray =
	{
		"Battle_Cube_Sfx_Reveal_01",
		"Battle_Cube_Sfx_Reveal_02",
		"Battle_Cube_Sfx_Reveal_03"
	};
	/// <summary>
	/// Hit sound names keyed by fleet type, with five variants per type. Looking up a fleet type
	/// that has no entry throws KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<EFleetType, string[]> hitSoundDict = new Dictionary<EFleetType, string[]>()
	{
		{EFleetType.Classic, new string[] {"Battle_Cube_Sfx_Hit_Classic_01", "Battle_Cube_Sfx_Hit_Classic_02", "Battle_Cube_Sfx_Hit_Classic_03", "Battle_Cube_Sfx_Hit_Classic_04", "Battle_Cube_Sfx_Hit_Classic_05"}},
		{EFleetType.Orc, new string[] {"Battle_Cube_Sfx_Hit_Orc_01", "Battle_Cube_Sfx_Hit_Orc_02", "Battle_Cube_Sfx_Hit_Orc_03", "Battle_Cube_Sfx_Hit_Orc_04", "Battle_Cube_Sfx_Hit_Orc_05"}},
		{EFleetType.Pirate, new string[] {"Battle_Cube_Sfx_Hit_Pirate_01", "Battle_Cube_Sfx_Hit_Pirate_02", "Battle_Cube_Sfx_Hit_Pirate_03", "Battle_Cube_Sfx_Hit_Pirate_04", "Battle_Cube_Sfx_Hit_Pirate_05"}},
		{EFleetType.Tech, new string[] {"Battle_Cube_Sfx_Hit_Tech_01", "Battle_Cube_Sfx_Hit_Tech_02", "Battle_Cube_Sfx_Hit_Tech_03", "Battle_Cube_Sfx_Hit_Tech_04", "Battle_Cube_Sfx_Hit_Tech_05"}},
	};
	/// <summary>
	/// Fire-button sound names, keyed the same way as hitSoundDict. A missing fleet type throws on
	/// lookup in the same way.
	/// </summary>
	public static readonly Dictionary<EFleetType, string[]> fireBtnSoundDict = new Dictionary<EFleetType, string[]>()
	{
		{EFleetType.Classic, new string[] {"Battle_Viewport_Sfx_Ability_Common_Fire_Classic_01", "Battle_Viewport_Sfx_Ability_Common_Fire_Classic_02", "Battle_Viewport_Sfx_Ability_Common_Fire_Classic_03", "Battle_Viewport_Sfx_Ability_Common_Fire_Classic_04", "Battle_Viewport_Sfx_Ability_Common_Fire_Classic_05"}},
		{EFleetType.Orc, new string[] {"Battle_Viewport_Sfx_Ability_Common_Fire_Orc_01", "Battle_Viewport_Sfx_Ability_Common_Fire_Orc_02", "Battle_Viewport_Sfx_Ability_Common_Fire_Orc_03", "Battle_Viewport_Sfx_Ability_Common_Fire_Orc_04", "Battle_Viewport_Sfx_Ability_Common_Fire_Orc_05"}},
		{EFleetType.Pirate, new string[] {"Battle_Viewport_Sfx_Ability_Common_Fire_Pirate_01", "Battle_Viewport_Sfx_Ability_Common_Fire_Pirate_02", "Battle_Viewport_Sfx_Ability_Common_Fire_Pirate_03", "Battle_Viewport_Sfx_Ability_Common_Fire_Pirate_04", "Battle_Viewport_Sfx_Ability_Common_Fire_Pirate_05"}},
		{EFleetType.Tech, new string[] {"Battle_Viewport_Sfx_Ability_Common_Fire_Tech_01", "Battle_Viewport_Sfx_Ability_Common_Fire_Tech_02", "Battle_Viewport_Sfx_Ability_Common_Fire_Tech_03", "Battle_Viewport_Sfx_Ability_Common_Fire_Tech_04", "Battle_Viewport_Sfx_Ability_Common_Fire_Tech_05"}},
	};

	/// <summary>
	/// Sentinel meaning no id is assigned. It is the initial playerId and is restored on
	/// disconnect. While it is set, LocalPlayer and OtherPlayer return null because it fails their
	/// 0..1 range check.
	/// </summary>
	public const int INVALID_PLAYER_ID = -1;

	#endregion

	#region Fields & Properties

	#region Events

	/// <summary>
	/// Called whenever a player's info is received over PlayLink
	/// The parameter is the player id concerned by the received info
	/// </summary>
	public static event Action<int> OnPlayerInfoReceived;

	#endregion

	#region Global Vars

	/// <summary>
	/// The local player's ID
	/// Index/ID 0 is the host/first player
	/// Index/ID 1 is the remote player/second player
	/// </summary>
	public int PlayerId
	{
		get { return playerId; }
		// A write goes through only while wasPlayerIdReceived is false. Otherwise the old id is
		// kept and an error is logged.
		private set {
			if (!wasPlayerIdReceived)
			{
				playerId = value;
			}
			else
			{
				Debug.LogError("Something tried to something illegal");
			}
		}
	}
	
	/// <summary>
	/// Sets the id without the setter's guard. Network-state changes, disconnects and the player-1
	/// takeover use it because the id must be replaced in those cases whatever the guard says.
	/// </summary>
	void PlayerIdSetOverride(int newId)
	{
		playerId = newId;
	}

	private bool wasPlayerIdReceived = false;
	private int playerId = INVALID_PLAYER_ID;

	/// <summary>
	/// Turn slot of the local player. A connection message sets it from the received id: 0 maps to
	/// Player1, any other id to Player2. OnPlayer1Disconnect forces it to Player1.
	/// </summary>
	public EPlayerTurn PlayerTurnId;

	/// <summary>
	/// Reference to local player's current fleet
	/// </summary>
	public Fleet CurrentFleet => LocalPlayer?.Fleet;

	/// <summary>
	/// The player controlled on this device
	/// </summary>
	public Player LocalPlayer
	{
		get
		{
			// Any id outside 0..1, including INVALID_PLAYER_ID, logs an error and yields null, so
			// callers must null-check.
			if (PlayerId < 0 || PlayerId >= 2)
			{
				Debug.LogErrorFormat("[GameManager::LocalPlayer] Invalid player ID: {0}", PlayerId);
				return null;
			}
			// Entering Remote state swaps the slots, so the local player, whose id is 1, sits in
			// slot 0. Outside Remote, the slot index equals the id.
			if (Battle.NetworkState.Value == ENetworkGameState.Remote)
			{
				return Players[0];
			}
			return Players[PlayerId];
		}
	}

	/// <summary>
	/// The player that is not controlled on this device
	/// </summary>
	public Player OtherPlayer
	{
		get
		{
			if (PlayerId < 0 || PlayerId >= 2)
			{
				Debug.LogErrorFormat("[GameManager::LocalPlayer] Invalid player ID: {0}", PlayerId);
				return null;
			}
			// Mirror of LocalPlayer. It returns slot 1 in Remote state, and otherwise the slot
			// whose index is not the local id.
			if (Battle.NetworkState.Value == ENetworkGameState.Remote)
			{
				return Players[1];
			}
			return PlayerId == 0 ? Players[1] : Players[0];
		}
	}

	#endregion

	#region Properties

	/// <summary>
	/// Get the target overlay used for a certain kind of torpedo
	/// </summary>
	/// <param name="targetingType">The torpedo target type</param>
	/// <returns>The overlay for the given target</returns>
	public TargetOverlayBase GetTargetOverlay(ETargetingType targetingType)
	{
		return targetOverlayMap[targetingType];
	}

	/// <summary>
	/// Get a fleet data from the FleetMap, used for attached data that isn't fit for sharing
	/// </summary>
	/// <param name="index">The fleet index to get, 0 to 3</param>
	/// <returns>The fleet's data, if any</returns>
	public FleetData GetFleetDataByIndex(int index)
	{
		// The index is narrowed to byte before the enum cast, so 257 wraps to 1. Only indices that
		// match a defined fleet type find an entry.
		return fleetMap[(EFleetType)(byte)index];
	}

	/// <summary>
	/// Serialized in the inspector and exposed as the same array instance, so callers that modify
	/// it change the shared configuration.
	/// </summary>
	public ShipAction[] CommanderActions => commanderActions;

	/// <summary>
	/// Replaced by each UnlockedRewards message before that message is dispatched to listeners.
	/// </summary>
	public bool[] UnlockedRewards { get; set; }

	/// <summary>
	/// Exposed by GameManager to avoid GameManager having to know a brittle path to where we're standing
	/// </summary>
	public InGameBattleView BattleView => MonoSingleton<ScreenManager>.Instance.GetScreen<InGameScreen>(EScreen.InGame)?.Battle;

	public string CurrentCampaignConfirmPopupLocKey { get; set; }

	#endregion

	#region Unity Components

	/// <summary>
	/// Indexed by avatar index taken from PlayerPrefs or from PlayerInfo messages. An index past
	/// the array's end throws IndexOutOfRangeException.
	/// </summary>
	[SerializeField] private Texture2D[] AvatarSprites = null;

	[SerializeField] private FleetMap fleetMap = null;

	[SerializeField] private TargetMap targetOverlayMap = null;

	[SerializeField] private ShipAction[] commanderActions = null;

	#endregion

	#region Shorthand @this Fields

	/// <summary>
	/// A new instance replaces this one whenever the in-game screen hides. Code must read this
	/// property each time instead of caching the instance.
	/// </summary>
	public Battle Battle { get; private set; } = new Battle();
	/// <summary>
	/// The two slots are swapped by FlipPlayers and OnPlayer1Disconnect. The array itself cannot be
	/// reassigned because the property has no setter.
	/// </summary>
	public Player[] Players { get;  } = { new Player(0), new Player(1) };
	/// <summary>
	/// Set from each game-state message that gets applied. A value above 1 cancels a pending
	/// player-1 takeover.
	/// </summary>
	public ObservableProperty<int> PlayerCount { get; set; } = new ObservableProperty<int>();

	#endregion

	#region Message State

	/// <summary>
	/// Gates ShipSunk dispatch. It is set after ship positions are applied and cleared by
	/// OnBattleEnd.
	/// </summary>
	private bool hasReceivedShips = false;

	private bool playerShipsReceived = false;

	private bool enemyShipsReceived = false;

	/// <summary>
	/// True between an animation-started message and the next animation-stopped message. It is
	/// exposed as BattleAnimationPlaying.
	/// </summary>
	private bool lookAtTV = false;

	/// <summary>
	/// Set through the public RandomizingTurn setter. A TurnRandomization stop notice clears it,
	/// and OnBattleEnd clears it too.
	/// </summary>
	private bool randomizingTurn = false;
	public bool RandomizingTurn
	{
		get => randomizingTurn;
		set
		{
			randomizingTurn = value;
		}
	}

	public bool BattleAnimationPlaying => lookAtTV;

	/// <summary>
	/// Many handlers wait on this flag. Until it is true, OnGameStateMessage applies only the
	/// network state and player count.
	/// </summary>
	public bool PlayerProfileSet = false;

	public bool IsHotSpotActivated = false;

	private bool editingProfile = false;
	
	/// <summary>
	/// Mirrors the boolean carried by the last OnEditProfile event.
	/// </summary>
	public bool EditingProfile => editingProfile;

	public EDisconnectReason DisconnectionReason;

	/// <summary>
	/// Set when a disconnect reaches the id-1 device while a battle, result or loading screen
	/// exists. Later game-state messages either clear it or complete the takeover through
	/// OnPlayer1Disconnect.
	/// </summary>
	private bool player1DisconnectedDuringBattle = false;

	/// <summary>
	/// Copied from the game-state field RalreliaConnected on each applied message.
	/// </summary>
	private bool isPelnoraConnected = false;

	public bool IsPelnoraConnected => isPelnoraConnected;

	private Dictionary<int, uint> delayedRessourceUpdatePerPlayer = new Dictionary<int, uint>();

	#endregion

	#region MissionState

	/// <summary>
	/// Written only by region messages, as listed in OnRegionMessage.
	/// </summary>
	public bool IsSCEE { get;  private set; }

	/// <summary>
	/// Derived from the game-state message, with an offset outside the tutorial (see
	/// OnGameStateMessage).
	/// </summary>
	public int MissionIndex { get; set; }

	public bool IsTutorial { get; set; }

	#endregion

	#region Debug Gram

	/// <summary>
	/// Lets only the first game-state message in a frame be applied. LateUpdate clears it.
	/// </summary>
	private bool receivedGameStateThisFrame = false;
	/// <summary>
	/// Rate of fire, power and accuracy of the local fleet. Each is the message value divided by
	/// 10, so 7 becomes 0.7.
	/// </summary>
	public float[] FleetStats = { 1.0f, 1.0f, 1.0f };

	#endregion

	#endregion

	/// <summary>
	/// Get the avatar texture of the local player
	/// </summary>
	public Texture2D GetPlayerAvatar()
	{
		// Requires a valid PlayerId, because LocalPlayer is null otherwise.
		return AvatarSprites[LocalPlayer.AvatarIndex.Value];
	}

	/// <summary>
	/// The network-state handler is attached only to the Battle that exists now.
	/// ScreenManager_OnScreenHide attaches it again to each replacement Battle.
	/// </summary>
	protected override void Init()
	{
		PlayLinkManager.OnDisconnected += PlayLinkManager_OnDisconnected;
		PlayLinkManager.OnMessage += PlayLinkManager_OnMessage;
		MonoSingleton<ScreenManager>.Instance.OnScreenHide += ScreenManager_OnScreenHide;
		Battle.NetworkState.OnValueChanged += IsNetworkGame_OnValueChanged;
		MonoSingleton<EventManager>.Instance.AddListener<bool>(EGlobalEvent.OnEditProfile, OnEditProfileChange);
		MainMenuScreen.InitOnce();
	}

	protected override void OnDestroy()
	{
		PlayLinkManager.OnDisconnected -= PlayLinkManager_OnDisconnected;
		PlayLinkManager.OnMessage -= PlayLinkManager_OnMessage;
		// ScreenManager may already be gone during teardown, hence the IsInstantiated check before
		// unsubscribing.
		if (MonoSingleton<ScreenManager>.IsInstantiated)
			MonoSingleton<ScreenManager>.Instance.OnScreenHide -= ScreenManager_OnScreenHide;
		MonoSingleton<EventManager>.Instance.RemoveListener<bool>(EGlobalEvent.OnEditProfile, OnEditProfileChange);
		base.OnDestroy();
	}

	/// <summary>
	/// Debug & overwrite react to game state message update only once
	/// </summary>
	void LateUpdate()
	{
		// LateUpdate runs after every Update of the frame, so the guard spans exactly one frame.
		receivedGameStateThisFrame = false;
	}

	void IsNetworkGame_OnValueChanged(ObservablePropertyChangedEventArgs<ENetworkGameState> property)
	{
		// Assigning the same value again causes no reset and no swap.
		if (property.Previous == property.Value)
		{
			return;
		}

		// Clean the cached online state state for reuse of the prefab
		if (property.Previous != ENetworkGameState.None && property.Value == ENetworkGameState.None)
		{
			// Leaving any networked state for None resets the per-battle state before the ids are
			// reassigned.
			OnBattleEnd(true);
		}

		// None and Host give local id 0 with the slots unswapped. Remote gives id 1 with the slots
		// swapped. ArePlayerFlipped keeps this idempotent: Host to Remote swaps once, and Remote
		// to None swaps back.
		switch (property.Value)
		{
			case ENetworkGameState.None:
			case ENetworkGameState.Host:
				PlayerIdSetOverride(0);
				if (ArePlayerFlipped)
				{
					ArePlayerFlipped = false;
					FlipPlayers();
				}

				break;
			case ENetworkGameState.Remote:
				PlayerIdSetOverride(1);
				if (!ArePlayerFlipped)
				{
					ArePlayerFlipped = true;
					FlipPlayers();
				}

				break;
		}
	}

	/// <summary>
	/// Records whether the slots are currently swapped, so FlipPlayers runs only when the swap
	/// state actually changes.
	/// </summary>
	public bool ArePlayerFlipped { get; private set; }

	/// <summary>
	/// Swaps the Player objects between slots, then swaps their Name, OnlineID and Avatar back.
	/// Each slot therefore keeps the identity it displays while the rest of each Player object
	/// moves. If slot 0 shows name A before the call, it still shows A afterwards.
	/// </summary>
	private void FlipPlayers()
	{
		//swap player[0] and player[1]
		var tmp = Players[1];
		Players[1] = Players[0];
		Players[0] = tmp;

		var tmpName = Players[0].Name;
		var tmpOnlineId = Players[0].OnlineID;
		Players[0].Name = Players[1].Name;
		Players[0].OnlineID = Players[1].OnlineID;
		Players[1].Name = tmpName;
		Players[1].OnlineID = tmpOnlineId;

		var tmpAvatar = Players[0].Avatar;
		Players[0].Avatar = Players[1].Avatar;
		Players[1].Avatar = tmpAvatar;
	}

	/// <summary>
	/// Handler for PlayLink Disconnect
	/// </summary>
	private void PlayLinkManager_OnDisconnected()
	{
		ScreenManager screenManager = MonoSingleton<ScreenManager>.Instance;

		// Clears the per-session ships flag and the id first, so LocalPlayer returns null from
		// here on.
		playerShipsReceived = false;
		PlayerIdSetOverride(INVALID_PLAYER_ID);
		screenManager.HideInstantAllScreenFromLayer(EScreenLayers.Popup);
		screenManager.HideInstantAllScreenFromLayer(EScreenLayers.ModalPopup);
		// The title screen is shown in its disconnected state only if none exists or is being
		// created, so two title screens are never stacked.
		if (!screenManager.IsScreenBeingCreated(EScreen.Title) && !screenManager.HaveScreen(EScreen.Title))
		{
			screenManager.ShowWithParameter(EScreen.Title, TitleScreenState.Disconnected);
		}
		// The modal layer is hidden again after 0.5 s of real time, unaffected by timeScale. Modal
		// popups that appear within that half second are removed as well.
		StartCoroutine(DisconnectDelay());
	}

	private IEnumerator DisconnectDelay()
	{
		yield return new WaitForSecondsRealtime(0.5f);
		MonoSingleton<ScreenManager>.Instance.HideInstantAllScreenFromLayer(EScreenLayers.ModalPopup);
	}

	/// <summary>
	/// Handler for EditProfile
	/// </summary>
	private void OnEditProfileChange(bool editingProfile)
	{
		this.editingProfile = editingProfile;
	}

	/// <summary>
	/// Handler for PlayLync OnMessage
	/// </summary>
	/// <param name="messageType">Type</param>
	/// <param name="message">Message</param>
	private void PlayLinkManager_OnMessage(PlayLinkMessageType messageType, PlayLinkMessage message)
	{
		switch (messageType)
		{
			case PlayLinkMessageType.Connection: // PlayLinkMessageConnection
				// Connection handling runs as a coroutine because the first-run profile flow waits
				// for the edit-profile screen.
				StartCoroutine(OnConnectionMessage(PlayLinkMessage.Cast<PlayLinkMessageConnection>(message)));
				break;
			case PlayLinkMessageType.PlayerInfo: // PlayLinkMessagePlayerInfo
				OnPlayerInfoMessage(PlayLinkMessage.Cast<PlayLinkMessagePlayerInfo>(message));
				break;
			case PlayLinkMessageType.GameState: // PlayLinkMessageGameState
				OnGameStateMessage(PlayLinkMessage.Cast<PlayLinkMessageGameState>(message));
				break;
			case PlayLinkMessageType.FleetSelection: // PlayLinkMessageFleetSelection
				OnFleetSelectionMessage(PlayLinkMessage.Cast<PlayLinkMessageFleetSelection>(message));
				break;
			case PlayLinkMessageType.GridState: // PlayLinkMessageGridState
				StartCoroutine(OnGridStateMessage(PlayLinkMessage.Cast<PlayLinkMessageGridState>(message)));
				break;
			case PlayLinkMessageType.ResultStats: // PlayLinkMessageResultStats
				OnResultStatsMessage(PlayLinkMessage.Cast<PlayLinkMessageResultStats>(message));
				break;
			case PlayLinkMessageType.AllShips: // PlayLinkMessageAllShips
				StartCoroutine(OnAllShipPositionMessage(PlayLinkMessage.Cast<PlayLinkMessageAllShips>(message)));
				break;
			case PlayLinkMessageType.ShipSunk: // PlayLinkMessageShipSunk
				StartCoroutine(OnShipSunkMessage(PlayLinkMessage.Cast<PlayLinkMessageShipSunk>(message)));
				break;
			case PlayLinkMessageType.TimerUpdate: // PlayLinkMessageTimerUpdate
				OnTimerUpdateMessage(PlayLinkMessage.Cast<PlayLinkMessageTimerUpdate>(message));
				break;
			case PlayLinkMessageType.RessourceUpdate: // PlayLinkMessageRessourceUpdate
				break;
			case PlayLinkMessageType.RequestAvatarStream: // PlayLinkMessageRequestAvatarStream
				break;
			case PlayLinkMessageType.TorpedoArrow: // PlayLinkMessageTorpedoArrow
				OnTorpedoArrowMessage(PlayLinkMessage.Cast<PlayLinkMessageTorpedoArrow>(message));
				break;
			case PlayLinkMessageType.ShipActionStatus: // PlayLinkMessageShipActionStatus
				StartCoroutine(OnShipActionStatusMessage(PlayLinkMessage.Cast<PlayLinkMessageShipActionStatus>(message)));
				break;
			case PlayLinkMessageType.MandatoryTargets: // PlayLinkMessageMandatoryTargets
				OnMandatoryTargetsMessage(PlayLinkMessage.Cast<PlayLinkMessageMandatoryTargets>(message));
				break;
			case PlayLinkMessageType.MenuLockState: // PlayLinkMessageMenuLockState
				StartCoroutine(OnMenuLockStateMessage(PlayLinkMessage.Cast<PlayLinkMessageMenuLockState>(message)));
				break;
			case PlayLinkMessageType.CampaignUnavailableShips: // PlayLinkMessageCampaignUnavailableShips
				StartCoroutine(OnCampaignUnavailableShipsMessage(PlayLinkMessage.Cast<PlayLinkMessageCampaignUnavailableShips>(message)));
				break;
			case PlayLinkMessageType.ShipPosition: // PlayLinkMessageShipPosition
				OnShipPositionMessage(PlayLinkMessage.Cast<PlayLinkMessageShipPosition>(message));
				break;
			case PlayLinkMessageType.InGameMessage: // PlayLinkMessageInGameMessage
				OnInGameMessageMessage(PlayLinkMessage.Cast<PlayLinkMessageInGameMessage>(message));
				break;
			case PlayLinkMessageType.ReadyStatusChange: // PlayLinkMessagePlayerReadyStatusChange
				StartCoroutine(OnPlayerReadyStatusChangeMessage(PlayLinkMessage.Cast<PlayLinkMessagePlayerReadyStatusChange>(message)));
				break;
			case PlayLinkMessageType.Statistics: // PlayLinkMessageStatistics
				OnStatisticsMessage(PlayLinkMessage.Cast<PlayLinkMessageStatistics>(message));
				break;
			case PlayLinkMessageType.CampaignResultScreen: // PlayLinkMessageCampaignResultScreen
				StartCoroutine(OnCampaignResultScreenReceived(PlayLinkMessage.Cast<PlayLinkMessageCampaignResultScreen>(message)));
				break;
			case PlayLinkMessageType.ShipAnimation:
				OnShipBattleAnimationMessage(PlayLinkMessage.Cast<PlayLinkMessageShipAnimation>(message));
				break;
			case PlayLinkMessageType.LeaderboardEntries:
				OnLeaderboardEntriesMessage(PlayLinkMessage.Cast<PlayLinkMessageLeaderboardEntries>(message));
				break;
			case PlayLinkMessageType.Text:
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnTextMessageReceived, PlayLinkMessage.Cast<PlayLinkMessageText>(message));
				break;
			case PlayLinkMessageType.UnlockedRewards:
				var rewards = PlayLinkMessage.Cast<PlayLinkMessageUnlockedRewards>(message);
				// The rewards are stored before dispatch, so listeners that read UnlockedRewards
				// see the new values.
				UnlockedRewards = rewards.Unlocks;
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnRewardInfoReceived, rewards);
				break;
			case PlayLinkMessageType.OnToast:
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnToastReceived, PlayLinkMessage.Cast<PlayLinkMessageOnToast>(message));
				break;
			case PlayLinkMessageType.OnlineStatusUpdate:
				// The status is cached in CachingManager, and the cached instance is the one
				// dispatched.
				MonoSingleton<CachingManager>.Instance.PreviousOnlineStatusMessage = PlayLinkMessage.Cast<PlayLinkMessageOnlineStatusUpdate>(message);
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnOnlineStatusUpdate,
					MonoSingleton<CachingManager>.Instance.PreviousOnlineStatusMessage);
				break;
			case PlayLinkMessageType.TurnRandomization:
				OnTurnRandomizationMessage(PlayLinkMessage.Cast<PlayLinkMessageTurnRandomization>(message));
				break;
			case PlayLinkMessageType.Region:
				OnRegionMessage(PlayLinkMessage.Cast<PlayLinkMessageRegion>(message));
				break;
		}
		// Checked after every message. A backlog of 20 or more shows the syncing screen, and
		// anything lower hides it. A count of 25 shows it, and the next message reporting 3 hides
		// it.
		if(message.MessageBehind >= 20)
		{
			MonoSingleton<ScreenManager>.Instance.Show(EScreen.Syncing);
		}
		else
		{
			MonoSingleton<ScreenManager>.Instance.Hide(EScreen.Syncing);
		}
	}

	private void ScreenManager_OnScreenHide(BaseScreen screen)
	{
		// The Battle field must be reinitialized each time a fight ends
		if (screen.ScreenId == EScreen.InGame)
		{
			// Read before the replacement, because the new Battle starts with default values.
			ENetworkGameState netState = Battle.NetworkState.Value;
			EBattle battleType = Battle.BattleType.Value;
			EGameMode gameMode = Battle.GameMode.Value;
			// A fresh Battle is made whenever the in-game screen hides. The handler must be
			// attached again because the old subscription belongs to the discarded instance.
			// The game state that closed the battle was applied to the old instance, so its
			// network state, battle type and mode are kept for the result screen that follows.
			Battle = new Battle();
			Battle.NetworkState.Value = netState;
			Battle.BattleType.Value = battleType;
			Battle.GameMode.Value = gameMode;
			Battle.NetworkState.OnValueChanged += IsNetworkGame_OnValueChanged;
		}
	}

	#region PlayLinkMessage Handlers

	/// <summary>
	/// Handler for PlayLync PlayLinkMessageConnection Message
	/// </summary>
	/// <param name="message">Message</param>
	private IEnumerator OnConnectionMessage(PlayLinkMessageConnection message)
	{
		// The user has disconnected
		if (message.HasDisconnected)
		{
			// The reason is recorded on every disconnect notice. A device with no id assigned does
			// nothing more.
			DisconnectionReason = message.Reason;

			if (PlayerId != INVALID_PLAYER_ID)
			{
				// If someone disconnects during setup, stop game
				if (Battle == null || Battle.NetworkState.Value == ENetworkGameState.None)
				{
					ScreenManager screenManager = MonoSingleton<ScreenManager>.Instance;

					ResultScreen result = screenManager.GetScreen<ResultScreen>(EScreen.GameResult);
					LoadingScreen loading = screenManager.GetScreen<LoadingScreen>(EScreen.Loading);

					// With no battle, result or loading screen alive, the id-1 device takes over
					// slot 0 immediately.
					if (BattleView == null && result == null && loading == null && PlayerId == 1)
					{
						OnPlayer1Disconnect();
					}
					else if ((BattleView != null || result != null || loading != null) && PlayerId == 1)
					{
						// edge case : leaving from the recapitulatif while fleet selection on other device
						yield return null; // check once for FS, it should be still alive
						// After one frame the takeover is deferred. Game-state messages complete
						// it once those screens are gone and the player count has dropped.
						player1DisconnectedDuringBattle = true;
					}
				}
			}
		}
		else
		{
			// Initialize data sent by PlayLinkService.OnClientEntry
			PlayerId = message.PlayerId;
			playerShipsReceived = true;
			// Id 0 maps to Player1 and any other id to Player2.
			PlayerTurnId = (PlayerId == 0) ? EPlayerTurn.Player1 : EPlayerTurn.Player2;
			IsHotSpotActivated = message.IsHotSpotActivated;

			// A missing AvatarIndex key marks a first run. The edit-profile screen is shown and
			// the coroutine waits for it to exist. ResetProfileSettingFlow then keeps
			// PlayerProfileSet false, so game-state and grid handlers keep waiting during the
			// flow.
			if (!PlayerPrefs.HasKey("AvatarIndex"))
			{
				MonoSingleton<ScreenManager>.Instance.ShowInstant(EScreen.EditProfile);
				yield return new WaitUntil(() => MonoSingleton<ScreenManager>.Instance.GetScreen<EditProfileScreen>(EScreen.EditProfile) != null);
				EditProfileScreen screen = MonoSingleton<ScreenManager>.Instance.GetScreen<EditProfileScreen>(EScreen.EditProfile);
				ResetProfileSettingFlow();
				screen.StartEditProfileFlow();
			}
			else
			{
				// A saved profile is applied and broadcast straight away.
				LoadPlayerProfile();
				PlayerProfileSet = true;
			}
		}
	}

	/// <summary>
	/// Makes this device the first player. It re-enables the back button on fleet selection, swaps
	/// the two slots, sets id 0 and renumbers each Player's Id to match its new slot. Unlike
	/// FlipPlayers, names and avatars move with the Player objects.
	/// </summary>
	private void OnPlayer1Disconnect()
	{
		if (MonoSingleton<ScreenManager>.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection) != null)
		{
			FleetSelectionScreen fleetScreen = MonoSingleton<ScreenManager>.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection);
			fleetScreen.ToggleBackButton(true);
		}
		PlayerTurnId = EPlayerTurn.Player1;
		//Flip players
		Player tmp = Players[1];
		Players[1] = Players[0];
		Players[0] = tmp;
		PlayerIdSetOverride(0);
		Players[0].Id = 0;
		Players[1].Id = 1;
	}

	public IEnumerator ProfileEditStarter()
	{
		// Waits for the end of two frames before looking up the edit-profile screen. The lookup is
		// not null-checked, so the screen must exist by then.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		EditProfileScreen screen = MonoSingleton<ScreenManager>.Instance.GetScreen<EditProfileScreen>(EScreen.EditProfile);
		ResetProfileSettingFlow();
		screen.StartEditProfileUpdateFlow(OnProfileSettingEnd);
	}

	public void ResetProfileSettingFlow()
	{
		PlayerProfileSet = false;
	}

	/// <summary>
	/// Called when the profile edition ends, saves and sends the new profile if needed
	/// </summary>
	/// <param name="avatarIndex">The chosen avatar</param>
	/// <param name="playerName">The chosen name, or the localization key of the default one</param>
	/// <param name="needUpdate">Whether the profile must be saved and sent</param>
	public void OnProfileSettingEnd(int avatarIndex, string playerName = "Menu_SelectFleet_Player2", bool needUpdate = true)
	{
		PlayerProfileSet = true;
		// Replays the cached last game-state message, so the state skipped while the profile was
		// unset gets applied. This happens even when needUpdate is false. If a game-state message
		// was already applied this frame, the per-frame guard skips the replay.
		OnGameStateMessage(MonoSingleton<CachingManager>.Instance.PreviousGameStateMessage);
		if (!needUpdate)
		{
			return;
		}

		// The default argument is a localization key, so it is translated before saving. A typed
		// name equal to that key is translated in the same way.
		if (playerName == "Menu_SelectFleet_Player2")
		{
			playerName = LocalizationManager.GetTranslation(playerName, null);
		}

		// Saves the choice, applies it to LocalPlayer and broadcasts a PlayerInfo message carrying
		// only the avatar index, not a full avatar.
		PlayerPrefs.SetInt("AvatarIndex", avatarIndex);
		PlayerPrefs.SetString("PlayerName", playerName);
		PlayerPrefs.Save();
		LocalPlayer.Name.Value = playerName;
		LocalPlayer.Avatar.Value = AvatarSprites[avatarIndex];
		LocalPlayer.AvatarIndex.Value = avatarIndex;
		MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.PlayerInfo, new PlayLinkMessagePlayerInfo()
		{
			PlayerId = PlayerId,
			NeedFullAvatar = false,
			DefaultAvatarIndex = avatarIndex,
			PlayerName = playerName
		});
	}

	/// <summary>
	/// Loads the saved profile and sends it
	/// </summary>
	public void LoadPlayerProfile()
	{
		// Callers check for the AvatarIndex key before calling. The saved index must lie within
		// AvatarSprites.
		PlayerProfileSet = true;
		string playerName = PlayerPrefs.GetString("PlayerName");
		int avatarIndex = PlayerPrefs.GetInt("AvatarIndex");
		LocalPlayer.Name.Value = playerName;
		LocalPlayer.Avatar.Value = AvatarSprites[avatarIndex];
		LocalPlayer.AvatarIndex.Value = avatarIndex;
		MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.PlayerInfo, new PlayLinkMessagePlayerInfo()
		{
			PlayerId = PlayerId,
			NeedFullAvatar = false,
			DefaultAvatarIndex = avatarIndex,
			PlayerName = playerName
		});
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageGameState message
	/// </summary>
	/// <param name="message">Message</param>
	void OnGameStateMessage(PlayLinkMessageGameState message)
	{
		// Later game-state messages in the same frame are dropped, not queued.
		if (receivedGameStateThisFrame)
		{
			return;
		}

		receivedGameStateThisFrame = true;

		// Set the Network State as first thing - it determines behaviors in some dispatched events
		Battle.NetworkState.Value = message.NetworkState;
		PlayerCount.Value = message.PlayerCount;

		// Network state and player count are applied even before the profile is set. Everything
		// below waits until PlayerProfileSet is true.
		if (!PlayerProfileSet)
		{
			return;
		}

		// Set the GameMode & VsMode first because they are needed by others variables
		Battle.GameMode.Value = message.GameMode;
		Battle.VsMode.Value = message.VsMode;
		Battle.TurnState.Value = message.TurnState;
		Battle.PlayerTurn.Value = message.PlayerTurn;
		Battle.BattleType.Value = message.BattleType;
		IsTutorial = message.IsTutorial;
		// Outside the tutorial the index is offset by 8, so a received 10 becomes 2. Tutorial
		// indices pass through unchanged.
		MissionIndex = message.IsTutorial ? message.CurrentMissionIndex : message.CurrentMissionIndex - 8;
		isPelnoraConnected = message.RalreliaConnected;

		if (Battle != null)
		{
			// Update resources
			for (int i = 0; i < 2; ++i)
			{
				// Resources are written by slot index as received, with no Remote mirroring.
				Players[i].Resources[(int) EResourceTypes.White] = message.Ressources[i].WhiteRessources;
				Players[i].Resources[(int) EResourceTypes.Red] = message.Ressources[i].RedRessources;
			}
			// The end-turn state is forwarded only when a turn is assigned and the battle is not
			// in campaign ship placement. Otherwise it is reported as false.
			if (Battle.PlayerTurn != EPlayerTurn.None && Battle.TurnState != ETurnState.CampaignPlaceShip)
			{
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnEndTurnStatus, message.CanEndTurn);
			}
			else
			{
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnEndTurnStatus, false);
			}

			// A local checksum below the received one means this grid is behind, so a full grid
			// state is requested. Each side is checked separately, so two requests can go out.
			if (Battle.Grids[0].GridCheckSum < message.P1GridChecksum)
			{
				MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.GridState, new PlayLinkMessageGridState());
			}

			if (Battle.Grids[1].GridCheckSum < message.P2GridChecksum)
			{
				MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.GridState, new PlayLinkMessageGridState());
			}

			// The stored checksums take the received values whether or not a request was sent.
			Battle.Grids[0].GridCheckSum = message.P1GridChecksum;
			Battle.Grids[1].GridCheckSum = message.P2GridChecksum;
		}

		ScreenManager screenManager = MonoSingleton<ScreenManager>.Instance;

		if (player1DisconnectedDuringBattle)
		{
			// A player count above 1 cancels the deferred takeover. Otherwise the takeover waits
			// until the battle, loading and result screens are all gone.
			if (PlayerCount > 1)
			{
				player1DisconnectedDuringBattle = false;
			}
			else
			{
				ResultScreen result = screenManager.GetScreen<ResultScreen>(EScreen.GameResult);
				LoadingScreen loading = screenManager.GetScreen<LoadingScreen>(EScreen.Loading);
				if (BattleView == null && loading == null && result == null)
				{
					OnPlayer1Disconnect();
					player1DisconnectedDuringBattle = false;
				}
			}
		}
		// Screen transitions run last, after the battle state has been updated.
		ScreenManagerEx.OnGameStateMessage(screenManager, message);
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageGridState Message
	/// </summary>
	/// <param name="message">Message</param>
	private IEnumerator OnGridStateMessage(PlayLinkMessageGridState message)
	{
		int Id = message.PlayerId;
		// Waiting stops once this device has id 0, its profile is set, or it is id 1 in Remote
		// state. An unassigned id of -1 keeps waiting until the profile is set.
		while (PlayerId != 0 && (!PlayerProfileSet && !(PlayerId == 1 && Battle.NetworkState.Value == ENetworkGameState.Remote)))
		{ // Wait for Gamestate and profiled changed.
			yield return 0;
		}
		// Outside campaign placement, the grid is applied only once both grid views report ready.
		if (Battle.TurnState != ETurnState.CampaignPlaceShip)
		{
			yield return new WaitUntil(() => BattleView != null && (BattleView.EnemyGrid.GridReady && BattleView.PlayerGrid.GridReady));
		}
		int effectiveId = -1;
		// In a networked state the grid index is mirrored for Remote, so message id 0 goes to
		// Grids[1]. With no network, the message id is used unchanged.
		if (Battle.NetworkState != ENetworkGameState.None)
		{
			effectiveId = Battle.NetworkState.Value == ENetworkGameState.Remote ? 1 - Id : Id;
			Battle.Grids[effectiveId].SetFromPlayLink(message);
		}
		else
		{
			Battle.Grids[Id].SetFromPlayLink(message);
		}

		// Only placement grid states for id 1 during campaign placement are dispatched again, and
		// synchronously.
		if (Battle.TurnState == ETurnState.CampaignPlaceShip && Id == 1 && message.IsForPlacement)
		{
			MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnCampaignPlacementGridState, message);
		}
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageFleetSelection Message
	/// </summary>
	/// <param name="message">Message</param>
	private void OnFleetSelectionMessage(PlayLinkMessageFleetSelection message)
	{
		if (message.PlayerId < 0 || message.PlayerId > 1)
		{
			Debug.LogErrorFormat("[GameManager] Invalid player ID: {0}", message.PlayerId);
			return;
		}

		// This is a 'Select' message
		if (message.FleetIndex != -1)
		{
			//When we set up battle between same player we wanna fill both fleets
			if (Battle.NetworkState.Value != ENetworkGameState.Remote)
			{
				// In Remote state the fleet goes to the mirrored slot, matching the swapped
				// Players array.
				Players[message.PlayerId].Fleet.SetFromPlayLink(message);
			}
			else
			{
				Players[1 - message.PlayerId].Fleet.SetFromPlayLink(message);
			}

			// Stats and screen updates apply only to the local player's own selection. LocalPlayer
			// is null-checked because the id may still be invalid.
			if (LocalPlayer != null && message.PlayerId == LocalPlayer.Id)
			{
				FleetStats[0] = message.RateOfFire / 10.0f;
				FleetStats[1] = message.Power / 10.0f;
				FleetStats[2] = message.Accuracy / 10.0f;

				FleetSelectionScreen fleetSelectionScreen = MonoSingleton<ScreenManager>.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection);
				if (fleetSelectionScreen)
				{
					// A random selection that is running is stopped on the fleet and skin named by
					// the message.
					if (fleetSelectionScreen.Randomizing)
					{
						fleetSelectionScreen.StopRandomizingSequence(message.FleetIndex, message.SkinIndex);
					}

					fleetSelectionScreen.UpdateStats(new[] { FleetStats[0], FleetStats[1], FleetStats[2] });
					fleetSelectionScreen.UpdateLockedElements();
				}
			}
		}
		else
		{
			// A FleetIndex of -1 starts the randomizing sequence. It runs on the fleet-selection
			// screen itself, so it ends if that screen is destroyed.
			FleetSelectionScreen fleetSelectionScreen = MonoSingleton<ScreenManager>.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection);
			if (fleetSelectionScreen)
			{
				fleetSelectionScreen.StartCoroutine(fleetSelectionScreen.StartRandomizingSequence());
			}
		}
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageAllShips Message
	/// </summary>
	/// <param name="message">Message</param>
	private IEnumerator OnAllShipPositionMessage(PlayLinkMessageAllShips message)
	{
		// Uses the same readiness rule as OnGridStateMessage, followed by a fixed 0.5 s delay in
		// scaled time.
		yield return new WaitUntil(() => PlayerId == 0 || PlayerProfileSet || (PlayerId == 1 && Battle.NetworkState.Value == ENetworkGameState.Remote));

		yield return new WaitForSeconds(0.5f);
		// With no placement grid manager, nothing is applied and hasReceivedShips stays unchanged.
		if (MonoSingleton<PlacementGridManager>.IsInstantiated)
		{
			// The ships are this device's own when its id matches outside Remote, or when the
			// message id is 0 in Remote state. Every other case is treated as enemy ships.
			if (message.PlayerId == PlayerId && Battle.NetworkState.Value != ENetworkGameState.Remote ||
				(Battle.NetworkState.Value == ENetworkGameState.Remote && message.PlayerId == 0))
			{
				if (message.Count > 0)
				{
					for (int i = 0; i < message.Count; i++)
					{
						var shipInfo = message.Ships[i];
						// Coordinates are passed as (Y, X). The last argument is true outside the
						// placement phases, or once ready has been received.
						MonoSingleton<PlacementGridManager>.Instance.SetShipPositionOnGrid
						(
							shipInfo.Type,
							new Vector2(shipInfo.Y, shipInfo.X),
							shipInfo.Direction,
							enemy: false,
							(Battle.TurnState != ETurnState.PlaceShip && Battle.TurnState != ETurnState.CampaignPlaceShip)
							|| MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived
						);
					}
					// So that it only happend once when we are not ready yet
					if (Battle.TurnState != ETurnState.PlaceShip && Battle.TurnState != ETurnState.CampaignPlaceShip
						|| MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived)
					{
						MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
					}
				}
			}
			else // Enemy ships position
			{
				for (int i = 0; i < message.Count; i++)
				{
					var shipInfo = message.Ships[i];
					MonoSingleton<PlacementGridManager>.Instance.PlaceEnemyShip(shipInfo.Type, new Vector2(shipInfo.Y, shipInfo.X), shipInfo.Direction);
				}

				// The enemy ships are registered with the battle only after all of them are
				// placed.
				MonoSingleton<PlacementGridManager>.Instance.RegisterEnemyShipsToBattle();
			}
			hasReceivedShips = true;
			if (message.SkipPlacement)
			{
				MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnSkipPlacement);
			}

			// OnGridReady is dispatched synchronously. This happens only when the battle is ready
			// to fire or initializing and no ready has been received yet.
			if (Battle.TurnState == ETurnState.ReadyToFire || Battle.TurnState == ETurnState.GameInitializing)
			{
				if (!MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived)
				{
					MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnGridReady);
				}
			}
		}
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageShipSunk Message
	/// </summary>
	/// <param name="message">Message</param>
	private IEnumerator OnShipSunkMessage(PlayLinkMessageShipSunk message)
	{
		// ShipSunk notices are held until ship positions have been applied at least once since the
		// last OnBattleEnd.
		yield return new WaitUntil(() => hasReceivedShips);

		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnShipSunk, message);
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageRessourceUpdate message
	/// </summary>
	/// <param name="message">Message</param>
	private IEnumerator OnRessourceUpdateMessage(PlayLinkMessageRessourceUpdate message)
	{
		if (Battle.BattleType == EBattle.Campaign)
		{
			// needed when dealing with allies's turn before it being last player turn
			Debug.Log("has yielded");
			if (delayedRessourceUpdatePerPlayer.ContainsKey(message.PlayerId))
			{
				delayedRessourceUpdatePerPlayer[message.PlayerId] = message.MessageId;
			}
			else
			{
				delayedRessourceUpdatePerPlayer.Add(message.PlayerId, message.MessageId);
			}

			yield return new WaitUntil(() => MonoSingleton<PlacementGridManager>.Instance.OnReadyReceived && BattleView.GetPlayerViewById(message.PlayerId).ViewReady);
		}
		else
		{
			yield return new WaitUntil(() => PlayerId == 0 || PlayerProfileSet || (PlayerId == 1 && Battle.NetworkState.Value == ENetworkGameState.Remote));
			yield return new WaitUntil(() => BattleView != null && (BattleView.EnemyGrid.GridReady && BattleView.PlayerGrid.GridReady));
		}

		if (delayedRessourceUpdatePerPlayer.ContainsKey(message.PlayerId) && message.MessageId < delayedRessourceUpdatePerPlayer[message.PlayerId])
		{
			yield break;
		}

		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnRessourceUpdate, message);
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkResultStats message
	/// </summary>
	/// <param name="message">Message</param>
	private void OnResultStatsMessage(PlayLinkMessageResultStats message)
	{
		if (message.PlayerId < 0 || message.PlayerId >= 2)
		{
			Debug.LogErrorFormat("[GameManager] Invalid player ID: {0}", message.PlayerId);
			return;
		}

		// Results are stored by raw slot index, with no Remote mirroring.
		Players[message.PlayerId].ResultStats.Value = message;
	}

	/// <summary>
	/// Handler for PlayLink PlaylinkMessageSetTimer message
	/// </summary>
	/// <param name="message">Message</param>
	private void OnTimerUpdateMessage(PlayLinkMessageTimerUpdate message)
	{
		MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnTimerUpdate, message.TimeLeft);
	}

	private void OnPlayerInfoMessage(PlayLinkMessagePlayerInfo message)
	{
		// Update player info
		int playerId = message.PlayerId;
		// The online id is always stored. The name and avatar below may be skipped.
		Players[playerId].OnlineID.Value = message.OnlineID;

		if (message.PlayerId == PlayerId && PlayerProfileSet)
		{
			// The device's own info is skipped outside Remote once its profile is set, so the
			// values set when the profile was loaded or edited are kept.
			if (Battle == null || (Battle != null && Battle.NetworkState != ENetworkGameState.Remote))
			{
				return;
			}
		}

		// A null name becomes "???". A negative DefaultAvatarIndex leaves the avatar unchanged.
		Players[playerId].Name.Value = message.PlayerName != null ? message.PlayerName : "???";

		if (message.DefaultAvatarIndex >= 0)
		{
			Players[playerId].Avatar.Value = AvatarSprites[message.DefaultAvatarIndex];
			Players[playerId].Avatar.Value.Apply();
		}

		//Whoever wants to update their LocalPlayer
		OnPlayerInfoReceived?.Invoke(message.PlayerId);
	}

	private IEnumerator OnRequestAvatarStream(PlayLinkMessageRequestAvatarStream message)
	{
		MonoSingleton<PlayLinkManager>.Instance.ReceiveAvatar(message.NewPort);
		yield return new WaitForSecondsRealtime(message.TimeOut);
		MonoSingleton<PlayLinkManager>.Instance.CleanAvatarSocket();
	}

	private void OnTorpedoArrowMessage(PlayLinkMessageTorpedoArrow message)
	{
		// Arrows for this device's own side go to PlayerGrid: a matching id outside Remote, or a
		// different id in Remote. All others go to EnemyGrid. BattleView is read without waiting,
		// so it must exist when the message arrives.
		if ((message.PlayerId == PlayerId && Battle.NetworkState.Value != ENetworkGameState.Remote) ||
			(message.PlayerId != PlayerId && Battle.NetworkState.Value == ENetworkGameState.Remote))
		{
			if (message.RemoveArrow)
			{
				BattleView.PlayerGrid.RemoveTorpedoArrow(new Vector2(message.X, message.Y));
			}
			else
			{
				BattleView.PlayerGrid.SetTorpedoArrow(new Vector2(message.X, message.Y), message.Direction);
			}
		}
		else
		{
			if (message.RemoveArrow)
			{
				BattleView.EnemyGrid.RemoveTorpedoArrow(new Vector2(message.X, message.Y));
			}
			else
			{
				BattleView.EnemyGrid.SetTorpedoArrow(new Vector2(message.X, message.Y), message.Direction);
			}
		}
	}

	private IEnumerator OnShipActionStatusMessage(PlayLinkMessageShipActionStatus message)
	{
		// An empty list ends the coroutine before the wait, because the first action is indexed
		// later.
		if (message.Count < 1)
		{
			yield break;
		}

		yield return new WaitUntil(() => BattleView != null && BattleView.Initialized);

		if (MissionIndex == 6 && IsTutorial && message.Count == 4 && !message.Actions[0].Available && !message.Actions[1].Available)
		{
			//hot fix frigate couldn't fire after a recalibrate and a plasma shot
			yield break;
		}

		// Only the local player's panels are updated. The wait covers only the panel for the first
		// action's type, and the loop relies on the panels for the other types being present by
		// then.
		if (message.PlayerId == LocalPlayer.Id)
		{
			PlayerInGameView view = BattleView.GetPlayerViewById(message.PlayerId);

			//This yields because in dropship it will have messages sent too fast
			yield return new WaitUntil(() => view.GetShipPanelByType(message.Actions[0].Type) != null);
			for (int i = 0; i < message.Count; ++i)
			{
				view.GetShipPanelByType(message.Actions[i].Type).SetShipActionAvailability(
					message.Actions[i].ActionIndex,
					message.Actions[i].Available
				);
			}
		}
	}

	private void OnMandatoryTargetsMessage(PlayLinkMessageMandatoryTargets message)
	{
		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnMandatoryTargets, message);
	}

	private IEnumerator OnMenuLockStateMessage(PlayLinkMessageMenuLockState message)
	{
		// For fleet selection with no current fleet, the message is dropped. A count of 1 sets the
		// pirate unlock flag. Any other count copies exactly four elements, so the message must
		// hold at least four.
		if (message.Screen == GameScreen.SelectFleet)
		{
			if (CurrentFleet == null)
			{
				yield break;
			}
			if (message.Count == 1)
			{
				CurrentFleet.PirateFleetUnlocked = message.MenuElements[0];
			}
			else
			{
				for (int i = 0; i < 4; ++i)
				{
					CurrentFleet.FleetUnlockInformations[i] = message.MenuElements[i];
				}
			}
		}
		else // ((GameScreen.SelectSkill))
		{
			// Other screens wait for the game-mode screen before the lock state is dispatched.
			yield return new WaitUntil(() => MonoSingleton<ScreenManager>.Instance.GetScreen<GameModeScreen>(EScreen.GameModeMenu) != null);
			MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnMenuLockState, message);
		}
	}

	private IEnumerator OnCampaignUnavailableShipsMessage(PlayLinkMessageCampaignUnavailableShips message)
	{
		// Held until the in-game screen exists, then dispatched synchronously.
		yield return new WaitUntil(() => MonoSingleton<ScreenManager>.Instance.GetScreen<InGameScreen>(EScreen.InGame) != null);
		MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnCampaignUnavailableShips, message);
	}

	private void OnShipPositionMessage(PlayLinkMessageShipPosition message)
	{
		// The position content is ignored. The message only signals that the turn must end.
		MonoSingleton<EventManager>.Instance.Dispatch(EGlobalEvent.OnMustEndTurn);
	}

	private void OnInGameMessageMessage(PlayLinkMessageInGameMessage message)
	{
		MonoSingleton<InGameMessageManager>.Instance.ReceiveMessage(message.InGameMessage, message.PlayerSide);
	}

	private IEnumerator OnPlayerReadyStatusChangeMessage(PlayLinkMessagePlayerReadyStatusChange message)
	{
		Debug.Log("OnPlayerReadyStatusChangeMessage " + string.Format("playerid {0} status {1}", message.Id, message.Ready));
		// During placement or initialization the flag marks ship confirmation on the Player whose
		// Id equals the mapped id, which is mirrored in Remote. First throws
		// InvalidOperationException if no Player matches.
		if (Battle.TurnState == ETurnState.CampaignPlaceShip || Battle.TurnState == ETurnState.PlaceShip || Battle.TurnState == ETurnState.GameInitializing)
		{
			int effectiveId = Battle.NetworkState.Value != ENetworkGameState.Remote ? message.Id : 1 - message.Id;
			var playerForMessageId = Players.First(x => x.Id == effectiveId);
			playerForMessageId.HasConfirmedShips.Value = message.Ready;
		}
		else
		{
			// Otherwise the message concerns fleet selection. Another player's flag sets
			// OtherPlayer's fleet confirmation. The local player's own ready status only replays
			// the ready state on the screen, and a non-ready status is ignored.
			yield return new WaitUntil(() => MonoSingleton<ScreenManager>.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection) != null);
			var fss = MonoSingleton<ScreenManager>.Instance.GetScreen<FleetSelectionScreen>(EScreen.FleetSelection);
			if (fss)
			{
				if (message.Id != LocalPlayer.Id)
				{
					OtherPlayer.HasConfirmedFleet.Value = message.Ready;
				}
				else if (message.Ready)
				{
					fss.PlayerAlreadyReadyOnConnection();
				}
			}
		}
	}

	private void OnStatisticsMessage(PlayLinkMessageStatistics message)
	{
		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnStatisticsReceived, message);
	}

	private IEnumerator OnCampaignResultScreenReceived(PlayLinkMessageCampaignResultScreen message)
	{
		yield return new WaitUntil(() => MonoSingleton<ScreenManager>.Instance.GetScreen<ResultScreen>(EScreen.GameResult) != null && Battle != null);
		// Acts only in campaign battles, and only when MissionIndex is 29. The panel then selects
		// the victory popup or the credits.
		if (Battle.BattleType != EBattle.Campaign)
		{
			yield break;
		}

		ResultScreen resultScreen = MonoSingleton<ScreenManager>.Instance.GetScreen<ResultScreen>(EScreen.GameResult);

		if (resultScreen && MissionIndex == 29)
		{
			switch (message.panel)
			{
				case ECampaignPanel.Victory:
					resultScreen.ShowCampaignVictoryPopup();
					break;
				case ECampaignPanel.Credits:
					resultScreen.ShowCampaignCredits();
					break;
			}
		}
	}

	/// <summary>
	/// Handler for new animation related messages
	/// </summary>
	/// <param name="message"></param>
	private void OnShipBattleAnimationMessage(PlayLinkMessageShipAnimation message)
	{
		// A start message always raises the popup. A stop message hides it only if a start was
		// seen, so repeated stops do nothing.
		if (message.AnimationPlaying)
		{
			lookAtTV = true;
			MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnShowLookAtTVPopup);
		}
		else if (lookAtTV)
		{
			lookAtTV = false;
			MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnHideLookAtTVPopup);
		}
	}

	public void OnBattleEnd(bool wasNetworkGame)
	{
		// Clears the per-battle flags and the pending resource ids. A missed reset here would
		// leave ShipSunk dispatch ungated in the next battle.
		lookAtTV = false;
		hasReceivedShips = false;
		playerShipsReceived = false;
		enemyShipsReceived = false;
		randomizingTurn = false;
		delayedRessourceUpdatePerPlayer.Clear();

		for (int i = 0; i < 2; ++i)
		{
			// Fleets are replaced only for network games, so a local game keeps its fleet choices.
			// Both players' first two resource entries are zeroed in every case.
			if (wasNetworkGame)
			{
				Players[i].Fleet = new Fleet();
			}
			Players[i].Resources[0] = 0;
			Players[i].Resources[1] = 0;
		}
	}

	/// <summary>
	/// Handler for PlayLink PlayLinkMessageLeaderboardEntries message
	/// </summary>
	/// <param name="message">Message</param>
	private void OnLeaderboardEntriesMessage(PlayLinkMessageLeaderboardEntries message)
	{
		MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnLeaderboardUpdate, message);
	}

	private void OnTurnRandomizationMessage(PlayLinkMessageTurnRandomization message)
	{
		// Only a stop notice ends randomization, and only if it was running. Start notices do not
		// set the flag here.
		if (randomizingTurn && !message.Randomizing)
		{
			randomizingTurn = false;
			MonoSingleton<EventManager>.Instance.DispatchAsync(EGlobalEvent.OnTurnRandomizationStatusChange, false);
		}
	}

	private void OnRegionMessage(PlayLinkMessageRegion message)
	{
		// The United Kingdom uses the same English code as the United States but sets IsSCEE to
		// true. Default, the United States and Brazil clear IsSCEE.
		switch (message.Region)
		{
			case ERegion.Default:
			case ERegion.UnitedStates:
				LocalizationManager.SetLanguageAndCode("English", "en-US", false, true);
				IsSCEE = false;
				break;
			case ERegion.UnitedKingdom:
				LocalizationManager.SetLanguageAndCode("English", "en-US", false, true);
				IsSCEE = true;
				break;
			case ERegion.France:
				LocalizationManager.SetLanguageAndCode("French", "fr-FR", false, true);
				IsSCEE = true;
				break;
			case ERegion.Germany:
				LocalizationManager.SetLanguageAndCode("German", "de-DE", false, true);
				IsSCEE = true;
				break;
			case ERegion.Italy:
				LocalizationManager.SetLanguageAndCode("Italian", "it-IT", false, true);
				IsSCEE = true;
				break;
			case ERegion.Netherlands:
				LocalizationManager.SetLanguageAndCode("Dutch", "nl-NL", false, true);
				IsSCEE = true;
				break;
			case ERegion.Russia:
				LocalizationManager.SetLanguageAndCode("Russian", "ru-RU", false, true);
				IsSCEE = true;
				break;
			case ERegion.Spain:
				LocalizationManager.SetLanguageAndCode("Spanish", "es-ES", false, true);
				IsSCEE = true;
				break;
			case ERegion.Brazil:
				LocalizationManager.SetLanguageAndCode("Portuguese", "pt-BR", false, true);
				IsSCEE = false;
				break;
		}
		// Runs for every region, including ones not listed above, which change neither the
		// language nor IsSCEE.
		LocalizationManager.EnableChangingCultureInfo(true);
	}

	#endregion
}
