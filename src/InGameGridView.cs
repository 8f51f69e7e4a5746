/*
 * Renders one side's 10 by 10 battle grid and keeps it in step with a BattleGrid model. Start
 * builds the cell views, picks the model grid by player id and applies its current state once. It
 * then re-applies the state on every OnCellsUpdated event. Each sync compares every view cell with
 * the model cell at the same coordinates and plays a result sound only when a cell's state
 * changes. The hit, miss, reveal and mine-landing sounds play at most once per frame each, through
 * flags that LateUpdate resets. Ship images registered from outside are shown, hidden and sunk
 * here, and torpedo arrows are set on single cells by coordinate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ToolkitAudio;
using ToolkitEvent;
using UnityEngine;
using Random = UnityEngine.Random;
using GarraRel.UI;

public class InGameGridView : MonoBehaviour
{
    /// <summary>
    /// Filled once by CreateGridCells in row-major order (y outer, x inner), but every lookup still
    /// searches by coordinates rather than by index.
    /// </summary>
    private List<GridCellViewBase> m_GridCells = new List<GridCellViewBase>();
    
    /// <summary>
    /// When false the view shows the model grid at the local player's id; when true it shows the
    /// other id. OnDestroy and the hit-sound choice read it the same way.
    /// </summary>
    [SerializeField] bool playerGrid;
    
    /// <summary>
    /// Set only in Start and only when playerGrid is true; this class reads it only in that case.
    /// </summary>
    [HideInInspector] public int PlayerId;
    
    [SerializeField] private GameObject m_Container;
    
    [SerializeField] private ClassicGridCellView m_ClassicGridCellPrefab;
    [SerializeField] private ClashAtSeaGridCellView m_ClashAtSeaGridCellPrefab;

    [SerializeField] private DynamicGridLayout gridLayout;

    /// <summary>
    /// Ship images keyed by type; RegisterShip adds without overwriting, RegisterShips replaces the
    /// whole map.
    /// </summary>
    Dictionary<EShipType, ShipGridImage> shipsOnGrid = new Dictionary<EShipType, ShipGridImage>();
    
    /// <summary>
    /// True once Start has built the cells and applied the first model state.
    /// </summary>
    bool gridReady;

    /// <summary>
    /// These flags let a burst of cell changes in one frame play each result sound once; LateUpdate
    /// clears them every frame, and each update clears them while the view is inactive.
    /// </summary>
    bool projectileSoundMissPlayed;
    bool projectileSoundHitPlayed;
    bool projectileSoundRevealPlayed;
    bool projectileSoundMinePlayed;

    public BoxCollider2D GridCollider => gridLayout.GetComponent<BoxCollider2D>();

    /// <summary>
    /// Compares floats exactly against integer cell coordinates, so only whole-number positions
    /// inside the 10 by 10 grid match; anything else returns null.
    /// </summary>
    public GridCellViewBase GetCell (Vector2 aCoord) 
    {
        return m_GridCells.FirstOrDefault(c => c.X == aCoord.x && c.Y == aCoord.y);
    }

    /// <summary>
    /// Scans cells in creation order, so it returns the lowest-y, then lowest-x cell still in FOG;
    /// e.g. with (0,0) and (1,0) fired on and (2,0) in fog it returns (2,0).
    /// </summary>
    public Vector2 GetFirstEmptyCellPosition ()
    {
        GridCellViewBase cell = m_GridCells.FirstOrDefault(c => c.State == ECellState.FOG);
        return new Vector2(cell.X, cell.Y);
    }
    
    public bool GridReady => gridReady;
    
    IEnumerator Start () 
    {
        yield return null;
        
        // Cells must exist before the first sync below, since the sync walks m_GridCells and
        // updates nothing when it is empty.
        CreateGridCells();

        GameManager game = GameManager.Instance;
        BattleGrid grid;
        if (!playerGrid) {
            grid = game.Battle.Grids[game.PlayerId];
        }
        else {
            // Ids are 0 and 1 here, so the other id is the complement: local 0 gives 1, local 1
            // gives 0.
            PlayerId = game.PlayerId == 0 ? 1 : 0;
            grid = game.Battle.Grids[PlayerId];
        }

        // Applies the model's current state before subscribing, so the view starts out matching
        // it; later changes arrive through the event.
        InGameGridView_OnCellsUpdated(grid);

        grid.OnCellsUpdated += InGameGridView_OnCellsUpdated;

        gridReady = true;
        
        MonoSingleton<EventManager>.Instance.AddListener<ShipActionToggle> (EGlobalEvent.OnShipActionChanged, OnShipActionChange );

        // The view deactivates itself after setup; while it is inactive LateUpdate does not run,
        // which is why the sync clears the sound flags itself.
        gameObject.SetActive( false );
    }

    void LateUpdate()
    {
        projectileSoundMissPlayed = false;
        projectileSoundHitPlayed = false;
        projectileSoundRevealPlayed = false;
        projectileSoundMinePlayed = false;
    }

    void OnDestroy ()
    {
        GameManager game = GameManager.Instance;
        if (game != null)
        {
            // Uses the same index choice as Start, so the handler is removed from the grid it was
            // added to.
            var grid = game.Battle.Grids[playerGrid ? PlayerId : game.PlayerId];
            grid.OnCellsUpdated -= InGameGridView_OnCellsUpdated;
        }
        
        MonoSingleton<EventManager>.Instance.RemoveListener<ShipActionToggle>( EGlobalEvent.OnShipActionChanged, OnShipActionChange );
    }

    void InGameGridView_OnCellsUpdated (BattleGrid grid)
    {
        foreach (GridCellViewBase cellView in m_GridCells)
        {
            // Linear search per view cell; a view cell with no model counterpart is left as it is.
            BattleGridCell cell = grid.Cells.FirstOrDefault(c => c.X == cellView.X && c.Y == cellView.Y);

            if (cell == null)
            {
                continue;
            }
            
            // Let's play mine arming sfx here so we don't get multiple plays when the view for new cell state is spawned
            if (cellView.State == ECellState.MINED && cell.State != ECellState.MINED)
            {
                // Runs before the switch, so a cell leaving MINED is cleared whatever its new
                // state is; this arming sound has no per-frame flag and plays once for each such
                // cell.
                cellView.SetMined(false);
                MonoSingleton<SoundManager>.Instance.Play("Battle_Cube_Sfx_Mine_Arming");
            }
            
            switch (cell.State)
            {
                case ECellState.INVALID:
                    break;
                case ECellState.FOG:
                    cellView.SetFog();
                    break;
                case ECellState.MINED:
                    // Every sound check reads the view's state before its Set call below, so
                    // re-syncing an unchanged grid plays nothing.
                    if (!projectileSoundMinePlayed && cellView.State != ECellState.MINED)
                    {
                        MonoSingleton<SoundManager>.Instance.Play("Battle_Cube_Sfx_Mine_Landing");
                        projectileSoundMinePlayed = true;
                    }
                    cellView.SetMined(true);
                    break;
                case ECellState.WATER:
                    if (!projectileSoundMissPlayed && cellView.State != ECellState.WATER)
                    {
                        MonoSingleton<SoundManager>.Instance.PlayRandom(GameManager.missSoundArray);
                        projectileSoundMissPlayed = true;
                    }
                    cellView.SetMiss();
                    break;
                case ECellState.REVEALED:
                    if (!projectileSoundRevealPlayed && cellView.State != ECellState.REVEALED)
                    {
                        MonoSingleton<SoundManager>.Instance.PlayRandom(GameManager.revealSoundArray);
                        projectileSoundRevealPlayed = true;
                    }
                    cellView.SetRevealed();
                    break;
                case ECellState.HIT:
                // HIT and SUNK share one flag and one visual, and a change from HIT to SUNK is not
                // a transition here, so no second hit sound plays.
                case ECellState.SUNK:
                    if (!projectileSoundHitPlayed && cellView.State != ECellState.HIT && cellView.State != ECellState.SUNK)
                    {
                        EFleetType fleetType;
                        // The hit sound follows the fleet that was struck: the opponent's fleet
                        // when this grid belongs to the local player id (playerGrid false),
                        // otherwise the local fleet.
                        if (!playerGrid)
                        {
                            fleetType = GameManager.Instance.OtherPlayer.FleetData.FleetType;
                        }
                        else
                        {
                            fleetType = GameManager.Instance.LocalPlayer.FleetData.FleetType;
                        }
                        
                        MonoSingleton<SoundManager>.Instance.PlayRandom(GameManager.hitSoundDict[fleetType]);
                        projectileSoundHitPlayed = true;
                    }
                    cellView.SetHit();
                    break;
            }
        }

        // LateUpdate does not run while the view is inactive, so the flags are cleared here then.
        if (!gameObject.activeInHierarchy)
            LateUpdate();
    }
    
    void CreateGridCells ()
    {
        // Always 10 by 10 with the ClashAtSea prefab, which matches the 0 to 9 bounds used by the
        // torpedo arrow methods.
        for (int y = 0; y < 10; y++)
        {
            for (int x = 0; x < 10; x++)
            {
                var cell = Instantiate(m_ClashAtSeaGridCellPrefab, gridLayout.transform, false);

                {
                    GridCellViewBase gcv = cell.GetComponent<GridCellViewBase>();
                    // Each view gets its own coordinates and this grid as owner; GetCell and the
                    // sync match on those coordinates.
                    gcv.Initialize(x, y, this);
                    m_GridCells.Add(gcv);
                }
            }
        }
    }

    public void RegisterShip(EShipType type, ShipGridImage ship)
    {
        // Keeps the first image for a type; later registrations of the same type are ignored.
        if(!shipsOnGrid.ContainsKey(type))
            shipsOnGrid.Add(type, ship);
    }

    public void RegisterShips(Dictionary<EShipType, ShipGridImage> ships)
    {
        // Stores the caller's dictionary reference itself, so later changes the caller makes to it
        // show up here.
        shipsOnGrid = ships;
        foreach (var kvp in shipsOnGrid)
        {
            // Reparents with world position kept, so images stay where they are on screen; on the
            // non-player grid they start hidden.
            kvp.Value.transform.SetParent(this.transform, true);

                if (playerGrid == false)
                    kvp.Value.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// On the player grid ships follow visible. On the other grid, visible true shows only sunk
    /// ships, so a sunk ship appears while an afloat one stays hidden, and visible false hides all
    /// of them.
    /// </summary>
    public void SetShipsVisibility(bool visible)
    {
        foreach (var kvp in shipsOnGrid)
        {
            if (playerGrid)
                kvp.Value.gameObject.SetActive(visible);
            else if(visible == false)
                kvp.Value.gameObject.SetActive(false);
            else if(kvp.Value.ShipSunk == true)
                kvp.Value.gameObject.SetActive(true);
            else
                kvp.Value.gameObject.SetActive(false);
        }
    }

    public IEnumerator SinkShip(EShipType type)
    {
        // Waits until the type is registered, so a sink request made before RegisterShip or
        // RegisterShips completes once the image arrives.
        yield return new WaitUntil(() => shipsOnGrid.ContainsKey(type) == true);
        shipsOnGrid[type].SinkShip();
        shipsOnGrid[type].gameObject.SetActive(true);
    }

    public bool IsShipSunk(EShipType type)
    {
        if (shipsOnGrid.ContainsKey(type))
            return type == EShipType.Commander ? false : shipsOnGrid[type].ShipSunk;
        else
            return false;
    }

    void OnShipActionChange( ShipActionToggle action )
    {
    }

    public void SetTorpedoArrow(Vector2 pos, EDirection direction)
    {
        // Out-of-range positions are ignored; the 0 to 9 range matches CreateGridCells.
        if (pos.x < 0 || pos.x > 9 || pos.y < 0 || pos.y > 9)
            return;
        
        GetCell(pos).GetComponent<ClashAtSeaGridCellView>().SetTorpedoArrow(true, direction);
    }
    
    public void RemoveTorpedoArrow(Vector2 pos)
    {
        if (pos.x < 0 || pos.x > 9 || pos.y < 0 || pos.y > 9)
            return;
        
        GetCell(pos).GetComponent<ClashAtSeaGridCellView>().SetTorpedoArrow(false, EDirection.RIGHT);
    }
}
