/*
 * Shows one player's name, avatar, turn highlight and resource counts during a battle, and keeps a
 * lookup of that player's ship action panels by ship type. Initialize has to assign Player before
 * Start runs, because Start reads it straight away. Start sets the turn highlight and subscribes
 * to the turn-begin and player-info events, and OnDestroy removes both. In Clash at Sea or
 * campaign battles, Update polls the player's resources each frame and forwards them to the
 * resources panel only when they differ from the cached counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PlayerInGameView : MonoBehaviour {

    [SerializeField]
    private TextMeshProUGUI m_PlayerNameText;
    [SerializeField]
    private RawImage m_PlayerAvatarImage;
    [SerializeField]
    private PlayerResourcesPanel m_ResourcesPanel;
    [SerializeField]
    private GameObject m_SeparatorLight;

    [SerializeField]
    private InGameMessageDisplay InGameMessageDisplay;

    [SerializeField]
    private Animator metalPanel;

    /// <summary>
    /// Last counts sent to the resources panel, used by Update to detect a change.
    /// </summary>
    private int m_WhiteRessources; 
    private int m_RedRessources;

    public bool ViewReady = false;
    private Dictionary<EShipType, ShipActionPanel> m_ShipPanels = new Dictionary<EShipType, ShipActionPanel>();

    public ShipActionPanel GetShipPanelByType(EShipType type) {
        return m_ShipPanels.ContainsKey(type) ? m_ShipPanels[type] : null;
    }

    public Player Player { get; set; }

    public bool IsLocalPlayer{
        get{
            return Player.Id == GameManager.Instance.PlayerId;
        }
    }

    public int WhiteRessources {
        get { return m_WhiteRessources; }
    }

    public int RedRessources {
        get { return m_RedRessources; }
    }

    public PlayerResourcesPanel ResourcesPanel {
        get { return m_ResourcesPanel; }
    }

    private void Start() {
        // The turn value is compared as a byte against Id + 1, so Id 0 matches turn value 1 and Id
        // 1 matches turn value 2.
        var isActive = Player.Id + 1 == (byte)GameManager.Instance.Battle.PlayerTurn.Value;
        m_SeparatorLight.SetActive(isActive); 
        if (isActive) 
            metalPanel.SetTrigger("Normal");
        else
            metalPanel.SetTrigger("Disabled");

        ToolkitEvent.EventManager.Instance.AddListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBeginReceived);
        GameManager gm = GameManager.Instance;
        // The resources panel is visible only in Clash at Sea mode.
        ResourcesPanel.gameObject.SetActive(gm.Battle.GameMode.Value == EGameMode.ClashAtSea);

        // In any state other than offline single player, the local player is shown by OnlineID and
        // every other player by Name.
        m_PlayerNameText.text = gm.Battle.NetworkState != ENetworkGameState.OfflineSinglePlayer && IsLocalPlayer ? Player.OnlineID : Player.Name;

        ViewReady = true;

        if (InGameMessageDisplay != null) {
            InGameMessageDisplay.Init(Player);
        }

        GameManager.OnPlayerInfoReceived += OnPlayerInfoReceived;

        UpdateAvatar(Player.Avatar.Value);
    }

    public void Initialize(int playerId) {
        GameManager gm = GameManager.Instance;
        //online player 2
        if (GameManager.Instance.PlayerId == 1 && gm.Battle.NetworkState.Value != ENetworkGameState.Remote) {
            Player = gm.Players[1 - playerId];
            return;
        }
        Player = gm.Players[playerId];
    }

    private void Update() {
        if (GameManager.Instance.Battle.GameMode == EGameMode.ClashAtSea || GameManager.Instance.Battle.BattleType == EBattle.Campaign) {
            // Comparing against the cached counts means the panel, and its change animation, is
            // only touched when a resource actually changes.
            if (m_WhiteRessources != Player.Resources[0] || m_RedRessources != Player.Resources[1]) {
                UpdateRessources(Player.Resources[0], Player.Resources[1]);
            }
        }
    }

    private void OnDestroy() {
        ToolkitEvent.EventManager.Instance.RemoveListener<EPlayerTurn>(EGlobalEvent.OnTurnBegin, OnTurnBeginReceived);
        GameManager.OnPlayerInfoReceived -= OnPlayerInfoReceived;
    }

    private void UpdateRessources(int white, int red) {
        ResourcesPanel.UpdateRessources(white, red);
        // The cache is written after the panel update, so the next Update compares against what is
        // now displayed.
        m_WhiteRessources = white;
        m_RedRessources = red;
    }

    public void ShipSunk(EShipType type) {
        // The type must already be registered; the dictionary indexer throws KeyNotFoundException
        // otherwise.
        m_ShipPanels[type].ClosePanel();
    }

    public void RegisterShipPanel(EShipType type, ShipActionPanel panel) {
        // A duplicate registration is ignored and the first panel stays.
        if (!m_ShipPanels.ContainsKey(type)) {
            m_ShipPanels.Add(type, panel);
        }
    }

    public void UnregisterShipPanel(EShipType type) {
        if (m_ShipPanels.ContainsKey(type)) {
            m_ShipPanels.Remove(type);
        }
    }

    private void UpdateAvatar(Texture2D texture) {
        // When the avatar is null, the image keeps its current color and texture; otherwise alpha
        // is forced to 1 so the new texture is fully opaque.
        if (Player.Avatar.Value != null) {
            var color = m_PlayerAvatarImage.color;
            color.a = 1;
            m_PlayerAvatarImage.color = color;
            m_PlayerAvatarImage.texture = texture;
        }
    }

    private void OnTurnBeginReceived(EPlayerTurn playerTurn) {
        var isActive = Player.Id + 1 == (byte)playerTurn;
        m_SeparatorLight.SetActive(isActive);
        if (isActive) 
            metalPanel.SetTrigger("Normal");
        else
            metalPanel.SetTrigger("Disabled");

    }

    public InGameMessageDisplay GetInGameMessageDisplay() {
        return this.InGameMessageDisplay;
    }

    private void OnPlayerInfoReceived(int playerId) {
        // Events for other players are ignored; a match refreshes the name with the same rule as
        // Start, then the avatar.
        if (playerId == Player.Id) {
            m_PlayerNameText.text = GameManager.Instance.Battle.NetworkState != ENetworkGameState.OfflineSinglePlayer && IsLocalPlayer ? Player.OnlineID : Player.Name;
            UpdateAvatar(Player.Avatar.Value);
        }
    }
}
