/*
 * Owns the 10x10 placement grid and the per-type ship registries for the placement phase, and
 * hands the ships over to the battle grids when placement ends. Awake builds the grid anchors.
 * Start then measures the world X and Y position of each column and row and subscribes to ship,
 * grid and campaign events. A PlayLink message goes out when a ship is moved or removed, and
 * incoming campaign messages mark cells or withdraw ships from the required set. Ship panels and
 * ShipGridImage instances are stored by type through the Register methods. OnGridReady passes the
 * player's ships to the battle view's player grid and locks them, and RegisterEnemyShipsToBattle
 * passes the enemy ships to the enemy grid.
 */
using System.Collections.Generic;
using System.Linq;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;

public class PlacementGridManager : MonoSingleton<PlacementGridManager>
{
    [SerializeField] private GameObject m_Container;
    [SerializeField] private GridAnchor m_GridCellPrefab;

    [SerializeField] private InGameBattleView m_BattleView;
    [SerializeField] private InGameGridView m_BattleGrid;
    [SerializeField] private BoxCollider2D m_GridColliderBox; 
    [SerializeField] private GameObject targetOverlayCellPrefab;
    [SerializeField] private GameObject PanelPlaceShips;

    [SerializeField] private DynamicGridLayout placementGridLayout;

    [SerializeField] public Transform PlacementGridParentTransform;

    /// <summary>
    /// RegisterShipPanel ignores a type that is already present. The two ship lists use
    /// Dictionary.Add, so registering a type twice there throws.
    /// </summary>
    private Dictionary<EShipType, ShipPanel> shipPanels;
    private Dictionary<EShipType, ShipGridImage> playerShipsOnGrid;
    private Dictionary<EShipType, ShipGridImage> enemyShipsOnGrid;

    /// <summary>
    /// The ships that must be placed before AllShipsPlacedAndValid passes. Campaign messages can
    /// remove entries from it.
    /// </summary>
    private List<EShipType> availableShips;

    /// <summary>
    /// World coordinates of the cell positions, filled in Start with ten entries each: index 0 is
    /// the first column or the top row.
    /// </summary>
    private List<float> gridYPositions;
    private List<float> gridXPositions;

    private int amountOfRequiredShips = 5;
    /// <summary>
    /// Indexed [i, j] in the order CreateGridCells creates the cells. Campaign grid-state messages
    /// index it as [Y, X].
    /// </summary>
    public readonly GridAnchor[,] GridCells = new GridAnchor[10, 10];

    /// <summary>
    /// Set by PlaceEnemyShip and never reset in this class.
    /// </summary>
    private bool enemyShipReceived = false;
    private bool onReadyReceived = false;

    /// <summary>
    /// The collections are created here, before Awake or Start run, so the Register methods work as
    /// soon as the component exists.
    /// </summary>
    public PlacementGridManager()
    {
        shipPanels = new Dictionary<EShipType, ShipPanel>();
        playerShipsOnGrid = new Dictionary<EShipType, ShipGridImage>();
        enemyShipsOnGrid = new Dictionary<EShipType, ShipGridImage>();
        availableShips = new List<EShipType>()
        {
            EShipType.AircraftCarrier, EShipType.Battleship, EShipType.Destroyer, EShipType.Submarine, EShipType.PatrolBoat
        };
        gridYPositions = new List<float>();
        gridXPositions = new List<float>();
    }

    #region ProperyAccessors

    public Transform EnemyGridTransform => m_BattleView.EnemyGrid.transform;

    public BoxCollider2D GridColliderBox => m_GridColliderBox;

    public List<float> GridYPositions => gridYPositions;
    public List<float> GridXPositions => gridXPositions;

    public int ShipsOnGrid => playerShipsOnGrid.Count;

    public bool EnemyShipReceived => enemyShipReceived;

    public bool OnReadyReceived { get => onReadyReceived; set => onReadyReceived = value; }

    #endregion

    #region UnityEventsMethods
    private void Awake()
    {
        //Create the 10x10 grid of GridAnchors
        CreateGridCells();
    }

    private void Start()
    {
        EventManager.Instance.AddListener<EShipType>(EGlobalEvent.OnPlayLinkUpdateShipPosition, UpdatePlayLinkShipPosition);
        EventManager.Instance.AddListener<EShipType>(EGlobalEvent.OnShipRemoved, SendPlayLinkRemoveShip);
        // OnGridReady ends placement: it hands the player's ships to the battle grid and locks
        // them.
        EventManager.Instance.AddListener(EGlobalEvent.OnGridReady, OnGridReady);
        EventManager.Instance.AddListener<PlayLinkMessageCampaignUnavailableShips>(EGlobalEvent.OnCampaignUnavailableShips, OnCampaignUnavailableShipsReceived);
        EventManager.Instance.AddListener<PlayLinkMessageGridState>(EGlobalEvent.OnCampaignPlacementGridState, OnPlacementGridStateReceived);

        // A temporary overlay is parented to cell [0, 0] and used as a probe. It is moved in local
        // space by one cell size at a time, and its world position is read after each move. This
        // relies on Awake having filled GridCells.
        GameObject overlayGO = Instantiate(targetOverlayCellPrefab, GridCells[0, 0].transform.position, Quaternion.identity, GridCells[0, 0].transform);
        overlayGO.transform.localPosition = Vector3.zero;

        Vector2 startPosition = overlayGO.transform.position;
        Vector2 initialPosition = overlayGO.transform.localPosition;

        Vector2 position = overlayGO.transform.localPosition;

        gridXPositions.Add(overlayGO.transform.position.x);
        gridYPositions.Add(overlayGO.transform.position.y);

        // calculate x position of the middle of each cell, on initial y.
        for (int i = 0; i < 9; i++)
        {
            position.x += placementGridLayout.cellSize.x;
            overlayGO.transform.localPosition = position;
            gridXPositions.Add(overlayGO.transform.position.x);
        }

        // Puts the probe back at cell [0, 0] before the column pass.
        overlayGO.transform.position = startPosition;
        overlayGO.transform.localPosition = initialPosition;

        // calculate y position of the middle of each cell on 0th x index.
        position = overlayGO.transform.localPosition;
        for (int i = 0; i < 9; i++)
        {
            // Subtracting moves downward, so each later Y entry is one row lower than the one
            // before.
            position.y -= placementGridLayout.cellSize.y;
            overlayGO.transform.localPosition = position;
            gridYPositions.Add(overlayGO.transform.position.y);
        }

        // The probe is only needed for these measurements.
        Destroy(overlayGO);
    }

    protected override void OnDestroy()
    {
        EventManager.Instance.RemoveListener<EShipType>(EGlobalEvent.OnPlayLinkUpdateShipPosition, UpdatePlayLinkShipPosition);
        EventManager.Instance.RemoveListener<EShipType>(EGlobalEvent.OnShipRemoved, SendPlayLinkRemoveShip);
        EventManager.Instance.RemoveListener(EGlobalEvent.OnGridReady, OnGridReady);
        EventManager.Instance.RemoveListener<PlayLinkMessageGridState>(EGlobalEvent.OnCampaignPlacementGridState, OnPlacementGridStateReceived);
        EventManager.Instance.RemoveListener<PlayLinkMessageCampaignUnavailableShips>(EGlobalEvent.OnCampaignUnavailableShips, OnCampaignUnavailableShipsReceived);
    }
    #endregion

    #region CustomMethods

    public void RegisterShipPanel(EShipType type, ShipPanel panel)
    {
        if (!shipPanels.ContainsKey(type))
        {
            shipPanels.Add(type, panel);
        }        
    }

    public void UnregisterShipPanel(EShipType type)
    {
        if (shipPanels.ContainsKey(type))
        {
            shipPanels.Remove(type);
        }
    }

    /// <summary>
    /// Cells are created with i in the outer loop and j in the inner loop, and each anchor gets
    /// SetCoordinates(i, j) and is stored at GridCells[i, j].
    /// </summary>
    private void CreateGridCells()
    {
        //Loop through the grid in X axis until reaching 10
        for (int i = 0; i < 10; i++)
        {
            //Loop through the grid in the Y axis until reaching 10
            for (int j = 0; j < 10; j++)
            {
                //Reference for the creating of prefab on grid
                GridAnchor newGridAnchor = Instantiate(m_GridCellPrefab, placementGridLayout.transform, false)
                    .GetComponent<GridAnchor>();

                //Set the coordinates of the grid cell on the X and Y indexes
                newGridAnchor.SetCoordinates(i, j);

                //Add the grid cell to the array of grid cells
                GridCells[i, j] = newGridAnchor;
            }
        }
    }

    /// <summary>
    /// The message's X is taken from the ship's Y and its Y from the ship's X. The lookups throw if
    /// the type was never registered through RegisterPlayerShipToList.
    /// </summary>
    private void UpdatePlayLinkShipPosition(EShipType type)
    {
        var shipCenter = playerShipsOnGrid[type].CenterCellIndex;

        PlayLinkMessageShipPosition message = new PlayLinkMessageShipPosition
        { 
            PlayerId = GameManager.Instance.PlayerId,
            Type = type,
            Direction = playerShipsOnGrid[type].Direction,
            X = playerShipsOnGrid[type].Y,
            Y = playerShipsOnGrid[type].X
        };

        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.PlacementShipOnGrid, message);
    }

    private void SendPlayLinkRemoveShip(EShipType type)
    {
        PlayLinkMessageRemoveShip message = new PlayLinkMessageRemoveShip
        {
            PlayerId = GameManager.Instance.PlayerId,
            Type = type
        };

        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.PlacementShipRemovedFromGrid, message);
    }

    /// <summary>
    /// Only the player's own ships are handled; with enemy set to true nothing happens. The first
    /// placement also goes through the ship's panel, while later calls only re-snap the ship.
    /// </summary>
    public void SetShipPositionOnGrid(EShipType type, Vector2 pos, EDirection direction, bool enemy = false, bool attachToBattleGrid = false)
    {
        if (!enemy)
        {
            if (!playerShipsOnGrid[type].ShipPlaced)
            {
                shipPanels[type].SetShipOnGrid(pos, direction);
                shipPanels[type].OnShipPlaced();
            }

            playerShipsOnGrid[type].SnapToGrid(pos, direction);

            if (attachToBattleGrid)
            {
                // worldPositionStays is true, so the ship keeps its on-screen position when it
                // moves under the battle grid.
                playerShipsOnGrid[type].transform.SetParent(m_BattleView.PlayerGrid.transform, true);
                m_BattleView.PlayerGrid.RegisterShip(type, playerShipsOnGrid[type]);
            }

            EventManager.Instance.DispatchAsync(EGlobalEvent.OnGridUpdated);
        }
    }

    public void PlaceEnemyShip(EShipType type, Vector2 pos, EDirection direction)
    {
        // The panel provides the enemy ship image. Its local position is zeroed before it is
        // initialized as an enemy, marked placed, snapped and shown.
        var ship = shipPanels[type].SetEnemyShipOnGrid(pos);
        ship.transform.localPosition = Vector3.zero;
        
        ship.Init(null, enemy: true);
        ship.ShipPlaced = true;
        ship.SetVisualResource();
        ship.SnapToGrid(pos, direction);

        ship.SetIsVisible(true);

        enemyShipReceived = true;

        // Campaign battles are also told which enemy ship type was placed.
        if (GameManager.Instance.Battle.BattleType == EBattle.Campaign)
	        EventManager.Instance.DispatchAsync(EGlobalEvent.OnCampaignEnemyShipPlaced, type);
    }

    public void RegisterPlayerShipToList(ShipGridImage ship, EShipType type)
    {
        playerShipsOnGrid.Add(type, ship);
    }

    public void RegisterEnemyShipToList(ShipGridImage ship, EShipType type)
    {
        enemyShipsOnGrid.Add(type, ship);
    }

    /// <summary>
    /// Does nothing if the in-game screen cannot be found.
    /// </summary>
    public void RegisterEnemyShipsToBattle()
    {
        InGameScreen inGameScreen = ScreenManager.Instance.GetScreen<InGameScreen>(EScreen.InGame);
        
        if (inGameScreen)
        {
            inGameScreen.Battle.EnemyGrid.RegisterShips(enemyShipsOnGrid);
        }
    }

    public bool IsShipRegistered(EShipType type) => playerShipsOnGrid.ContainsKey(type);

    /// <summary>
    /// onReadyReceived is set even when the in-game screen is not found, though the ships are then
    /// not handed over or locked.
    /// </summary>
    private void OnGridReady()
    {
        //grid ready in game start the actual battle!
        InGameScreen ingameScreen = ScreenManager.Instance.GetScreen<InGameScreen>(EScreen.InGame);

        if (ingameScreen)
        {
            ingameScreen.Battle.PlayerGrid.RegisterShips(playerShipsOnGrid);

            foreach (GridAnchor cell in GridCells)
            {
                cell.SetIndicatorState(EIndicatorState.Invisible);
            }

            SetShipsOnGridInteractability(false);
            PanelPlaceShips.gameObject.SetActive(false);
        }

        onReadyReceived = true;
    }

    /// <summary>
    /// Returns true when availableShips is empty. Every type still listed must already be
    /// registered, or the dictionary lookup throws.
    /// </summary>
    public bool AllShipsPlacedAndValid()
    {
        for (int i = 0; i < availableShips.Count; ++i)
        {
            if (!playerShipsOnGrid[availableShips[i]].Valid || !playerShipsOnGrid[availableShips[i]].ShipPlaced)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A playerId equal to the local PlayerId selects the player's ships; any other value selects
    /// the enemy's. First throws if no ship of that type is stored.
    /// </summary>
    public ShipGridImage GetShipByType(int playerId, EShipType type)
    {
        if (GameManager.Instance.PlayerId == playerId)
        {
            return playerShipsOnGrid.First(x => x.Value.Type == type).Value;
        }

        return enemyShipsOnGrid.First(x => x.Value.Type == type).Value;
    }

    /// <summary>
    /// Cells reported as FOG are skipped and keep their current state.
    /// </summary>
    private void OnPlacementGridStateReceived(PlayLinkMessageGridState message)
    {
        for (int i = 0; i < message.GridCells.Count; ++i)
	    {
            if (message.GridCells[i].CellState != ECellState.FOG)
            {
                GridCells[message.GridCells[i].Y, message.GridCells[i].X].SetCampaignCellState(message.GridCells[i].CellState);
            }
	    }
    }

    /// <summary>
    /// Removed types no longer count toward AllShipsPlacedAndValid. Each listed type must have a
    /// registered panel, or the lookup throws.
    /// </summary>
    private void OnCampaignUnavailableShipsReceived(PlayLinkMessageCampaignUnavailableShips message)
    {
        for (int i = 0; i < message.Count; ++i)
        {
            shipPanels[message.UnavailableShips[i]].CampaignDisablePanel();
            availableShips.Remove(message.UnavailableShips[i]);
        }
    }

    /// <summary>
    /// Reads the first two entries of Players, so at least two players must exist.
    /// </summary>
    public bool BothPlayersReady()
    {
        Player[] players = GameManager.Instance.Players;

        return players[0].HasConfirmedShips.Value && players[1].HasConfirmedShips.Value;
    }

    /// <summary>
    /// Colliders and dragging are switched together for every registered player ship.
    /// </summary>
    public void SetShipsOnGridInteractability(bool interactable)
    {
        foreach (KeyValuePair<EShipType, ShipGridImage> ship in playerShipsOnGrid)
        {
            ship.Value.SetColliders(interactable);
            ship.Value.Draggable = interactable;
        }
    }

    public void SetAllPanelsInteractability(bool allowInteractablity)
    {
        foreach (ShipPanel panel in shipPanels.Values)
        {
            panel.AllowInterraction(allowInteractablity);
        }
    }
    #endregion
}
