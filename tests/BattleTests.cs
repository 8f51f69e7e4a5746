/*
 * These tests check the battle view by driving the app the way the console would. Each test starts
 * from App.Linked and feeds console messages as text through app.Send. It acts on the screen with
 * app.Do taps, drags and waits. It then checks the printed object tree from app.Show and the
 * messages the app queued in app.Sent or returns through app.Received. Battle and GameState build
 * the shared starting state, and Line, Cell, Arrow, LastTarget and OverlayCells read results back.
 * Each App sits in a using block so it is disposed when the test ends.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// The battle (InGame screen, battle view): turns, targeting and firing, ship abilities, and the
/// console's results on both grids, connected as player 0 with a saved profile.
/// </summary>
public class BattleTests
{
    /// <summary>
    /// Three empty text fields appended to every GameState; the leading comma lets it follow the
    /// Ressources array directly.
    /// </summary>
    const string Strings = ",\"PanelTypeName\":\"\",\"InfoPopupLocKey\":\"\",\"ConfirmBtnText\":\"\"";
    /// <summary>
    /// Entry 0 is player 0 (5 white, 12 red) and entry 1 is player 1 (1 white, 2 red), as
    /// EachGameStateSetsBothPlayersResources asserts through Players[i].Resources.
    /// </summary>
    const string Ressources = "\"Ressources\":[{\"WhiteRessources\":5,\"RedRessources\":12},{\"WhiteRessources\":1,\"RedRessources\":2}]";

    /// <summary>Boots, links as player 0 and opens the battle on player 1's turn; waits until a grid shows.</summary>
    static App Battle(string mode, string fields = "")
    {
        App app = App.Linked();
        // Player 1's turn in ReadyToFire state, so the local player (id 0) can target and fire at
        // once.
        app.Send(GameState(mode, "Player1", fields));
        // The grid rows print as "row N:" lines, so waiting for "row 9:" means a full grid is on
        // screen; on timeout the failure message is the whole show dump.
        Assert.True(app.RunUntil(() => app.Show().Contains("row 9:"), 8f), app.Show());
        return app;
    }

    static string GameState(string mode, string turn, string fields = "")
    {
        // Any extra fields go in just before the closing brace, so a non-empty fields string must
        // begin with a comma, e.g. ",\"P1GridChecksum\":40".
        return "GameState {\"Screen\":\"CouchBattle\",\"TurnState\":\"ReadyToFire\",\"PlayerCount\":2,\"GameMode\":\"" + mode +
               "\",\"PlayerTurn\":\"" + turn + "\"," + Ressources + Strings + fields + "}";
    }

    static PlayLinkMessageTarget LastTarget(App app)
    {
        // Takes the most recent Target message the app sent; Last throws if none has been sent
        // yet, so call it only after a target was chosen.
        return (PlayLinkMessageTarget)app.Sent.Last(m => m.Type == PlayLinkMessageType.Target).Message;
    }

    static GridCellViewBase Cell(InGameGridView grid, int x, int y)
    {
        // Cells are looked up by grid (x, y) packed into a Vector2.
        return grid.GetCell(new Vector2(x, y));
    }

    static bool Arrow(InGameGridView grid, int x, int y)
    {
        // True while the cell's child named TorpedoArrow is active; the cell must have that child
        // or Find returns null.
        return Cell(grid, x, y).transform.Find("TorpedoArrow").gameObject.activeSelf;
    }

    /// <summary>The show line of the first object named child after the first object named parent.</summary>
    static string Line(string show, string parent, string child)
    {
        // Lines are trimmed of indentation, so the search ignores nesting and only follows order.
        string[] lines = show.Split('\n').Select(l => l.Trim()).ToArray();
        // A parent matches as the exact line or as its name followed by a space, so
        // "Player1ShipPanel" never matches a longer name that starts the same way; if no line
        // matches, FindIndex gives -1 and the child search starts from the top.
        int at = Array.FindIndex(lines, l => l.StartsWith(parent + " ", StringComparison.Ordinal) || l == parent);
        // Returns the whole trimmed line, e.g. Line(show, "DestroyerPanel", "RedAction") gives
        // "RedAction  [toggle off]"; First throws if no such child follows.
        return lines.Skip(at + 1).First(l => l.StartsWith(child + " ", StringComparison.Ordinal) || l == child);
    }

    [Fact]
    public void ClassicTurnTargetsACellFiresAndAutoFires()
    {
        using (App app = Battle("Classic"))
        {
            // Cells are indexed row by row, ten to a row: index 34 is 3*10+4, which is x 4, y 3,
            // as the assertion below checks.
            app.Do("tap EnemyGrid/Cells/GridCell[34]");
            PlayLinkMessageTarget target = app.Received<PlayLinkMessageTarget>(PlayLinkMessageType.Target);
            // Tapping a cell only selects it: the Target message carries Fire false until the fire
            // button is pressed.
            Assert.False(target.Fire);
            Assert.Equal(new[] { (4, 3) }, target.Cells.Select(c => (c.X, c.Y)));

            // Once a target is chosen the fire button is interactable.
            Assert.DoesNotContain("FireButton  [button, not interactable]", app.Show());
            app.Do("tap FireButton");
            // The firing message repeats the chosen cell, here x 4.
            Assert.True(app.RunUntil(() => app.Sent.Any(m => m.Type == PlayLinkMessageType.Target && ((PlayLinkMessageTarget)m.Message).Fire &&
                                                            ((PlayLinkMessageTarget)m.Message).Cells.Single().X == 4)));

            // The next turn of the player: with auto-fire on, a tap fires at once.
            app.Send(GameState("Classic", "Player2"));
            // A turn for Player2 and then Player1 starts a fresh turn; the wait below confirms the
            // has-fired flag was reset before auto-fire is tried.
            app.Send(GameState("Classic", "Player1"));
            Assert.True(app.RunUntil(() => !GameManager.Instance.BattleView.ClassicHasFiredThisTurn), app.Show());
            app.Do("tap AutoFireToggle");
            // Index 57 is 5*10+7, so the shot goes to x 7, y 5 in a single message with Fire
            // already true.
            app.Do("tap EnemyGrid/Cells/GridCell[57]");
            Assert.True(app.RunUntil(() => LastTarget(app).Fire && LastTarget(app).Cells.Count == 1 && LastTarget(app).Cells[0].X == 7 && LastTarget(app).Cells[0].Y == 5));
        }
    }

    [Fact]
    public void GridStatesShowHitsAndMissesAndAnAheadChecksumAsksForTheGrid()
    {
        using (App app = Battle("Classic"))
        {
            // The local player's shots, sent as console PlayerId 0 in this local game, land on the
            // enemy grid.
            InGameGridView enemy = GameManager.Instance.BattleView.EnemyGrid;
            // The first grid state, at checksum 22, holds one hit and one miss.
            app.Send("GridState {\"PlayerId\":0,\"GridCheckSum\":22,\"GridCells\":[{\"X\":3,\"Y\":2,\"CellState\":\"HIT\"},{\"X\":7,\"Y\":5,\"CellState\":\"WATER\"}]}");
            Assert.True(app.RunUntil(() => Cell(enemy, 3, 2).State == ECellState.HIT));
            Assert.Equal(ECellState.WATER, Cell(enemy, 7, 5).State);
            string show = app.Show();
            // Row 2 prints the hit at x 3 as '#', with '.' for every other cell of the row.
            Assert.Contains("row 2: . . . # . . . . . .", show);
            Assert.Contains("Peg  [image Peg, red]", show);

            // A lower checksum is dropped: nothing changes.
            app.Send("GridState {\"PlayerId\":0,\"GridCheckSum\":2,\"GridCells\":[{\"X\":1,\"Y\":1,\"CellState\":\"WATER\"}]}");
            // A lower checksum than the stored 22 is dropped; the short wait gives such a message
            // time to be processed before checking that cell (1, 1) is still fog.
            app.Do("wait 0.3");
            Assert.Equal(ECellState.FOG, Cell(enemy, 1, 1).State);
            Assert.Equal(22, GameManager.Instance.Battle.Grids[0].GridCheckSum);

            // Counts the grid requests so far; a GameState whose P1GridChecksum (40) is ahead of
            // the stored 22 must trigger exactly one more request.
            int asked = app.Sent.Count(m => m.Type == PlayLinkMessageType.GridState);
            app.Send(GameState("Classic", "Player1", ",\"P1GridChecksum\":40"));
            Assert.True(app.RunUntil(() => app.Sent.Count(m => m.Type == PlayLinkMessageType.GridState) == asked + 1));
        }
    }

    [Fact]
    public void ConsoleResultsShowOnTheBattleView()
    {
        using (App app = Battle("ClashAtSea"))
        {
            InGameBattleView view = GameManager.Instance.BattleView;
            // Player 0's five ships all face right along row 0, at x 0, 2, 4, 6 and 8.
            app.Send("AllShips {\"PlayerId\":0,\"Count\":5,\"Ships\":[{\"Type\":\"AircraftCarrier\",\"Direction\":\"RIGHT\",\"X\":0,\"Y\":0}," +
                     "{\"Type\":\"Battleship\",\"Direction\":\"RIGHT\",\"X\":2,\"Y\":0},{\"Type\":\"Destroyer\",\"Direction\":\"RIGHT\",\"X\":4,\"Y\":0}," +
                     "{\"Type\":\"Submarine\",\"Direction\":\"RIGHT\",\"X\":6,\"Y\":0},{\"Type\":\"PatrolBoat\",\"Direction\":\"RIGHT\",\"X\":8,\"Y\":0}]}");
            // A sunk report with PlayerId 1 marks the battleship sunk on the player's own grid,
            // and its panel under Player1ShipPanel moves to animator state 3.
            app.Send("ShipSunk {\"PlayerId\":1,\"Count\":1,\"Ships\":[\"Battleship\"]}");
            Assert.True(app.RunUntil(() => view.PlayerGrid.IsShipSunk(EShipType.Battleship)));
            Assert.Equal("BattleshipPanel  [animator state=3]", Line(app.Show(), "Player1ShipPanel", "BattleshipPanel"));

            // An arrow from PlayerId 1 appears on the enemy grid at (2, 7); DOWN prints as
            // Direction=1 with animator State=4.
            app.Send("TorpedoArrow {\"PlayerId\":1,\"X\":2,\"Y\":7,\"Direction\":\"DOWN\"}");
            Assert.True(app.RunUntil(() => Arrow(view.EnemyGrid, 2, 7)));
            Assert.Contains("TorpedoArrow  [animator State=4 IsValid=true Direction=1]", app.Show());
            // The same cell with RemoveArrow true hides the arrow again.
            app.Send("TorpedoArrow {\"PlayerId\":1,\"X\":2,\"Y\":7,\"RemoveArrow\":true}");
            Assert.True(app.RunUntil(() => !Arrow(view.EnemyGrid, 2, 7)));

            // RedAction starts with no animator layer; after Destroyer action index 1 is reported
            // unavailable, it gains animator layer 1, so index 1 is the red action here.
            Assert.Equal("RedAction  [toggle off]", Line(app.Show(), "DestroyerPanel", "RedAction"));
            app.Send("ShipActionStatus {\"PlayerId\":0,\"Count\":1,\"Actions\":[{\"Type\":\"Destroyer\",\"ActionIndex\":1,\"Available\":false}]}");
            Assert.True(app.RunUntil(() => Line(app.Show(), "DestroyerPanel", "RedAction") == "RedAction  [animator layer 1] [toggle off]"));

            // 75 seconds prints as minutes and seconds, "1:15"; the check runs right after Send
            // with no wait, so the timer text updates during Send.
            app.Send("TimerUpdate {\"TimeLeft\":75}");
            Assert.Contains("TimerText  \"1:15\"", app.Show());

            // While a ship animation plays the view shows LookAtTVText, and removes it when
            // playing stops.
            app.Send("ShipAnimation {\"AnimationPlaying\":true}");
            Assert.True(app.RunUntil(() => app.Show().Contains("LookAtTVText")));
            app.Send("ShipAnimation {\"AnimationPlaying\":false}");
            Assert.True(app.RunUntil(() => !app.Show().Contains("LookAtTVText")));

            // A NbTurnLeft toast with value 3 fills the text of NbTurnLeftPanel so it ends in ":
            // 3".
            app.Send("OnToast {\"Type\":\"NbTurnLeft\",\"Value\":3}");
            Assert.True(app.RunUntil(() => Line(app.Show(), "NbTurnLeftPanel", "NbTurnLeftText").EndsWith(": 3\"", StringComparison.Ordinal)), app.Show());
        }
    }

    [Fact]
    public void ClashAtSeaAbilityOverlayDragFireMandatoryAndEndTurn()
    {
        using (App app = Battle("ClashAtSea"))
        {
            // Tapping the battleship's red action reports it to the console as a Battleship
            // ability of the Red colour.
            app.Do("tap Player1ShipPanel/BattleshipPanel/RedAction");
            PlayLinkMessageShipAbilitySelected selected = app.Received<PlayLinkMessageShipAbilitySelected>(PlayLinkMessageType.SHIP_ABILITY_SELECTED);
            Assert.Equal(EShipType.Battleship, selected.Type);
            Assert.Equal(EActionColorType.Red, selected.ActionType);

            // Index 27 is 2*10+7, so dropping the overlay there sends a non-firing target at x 7,
            // y 2; the message holds only that one cell, not every cell of the pattern.
            app.Do("drag TargetOverlayPattern EnemyGrid/Cells/GridCell[27]");
            Assert.True(app.RunUntil(() => !LastTarget(app).Fire && LastTarget(app).Cells.Count == 1 && LastTarget(app).Cells[0].X == 7 && LastTarget(app).Cells[0].Y == 2));
            // Firing repeats the overlay's cell (7, 2) with Fire set.
            app.Do("tap FireButton");
            Assert.True(app.RunUntil(() => app.Sent.Any(m => m.Type == PlayLinkMessageType.Target && ((PlayLinkMessageTarget)m.Message).Fire &&
                                                            ((PlayLinkMessageTarget)m.Message).Cells.Single().X == 7 && ((PlayLinkMessageTarget)m.Message).Cells.Single().Y == 2)));

            // The cell lookup takes the console's (Y, X): X 1, Y 8 marks the cell in row 1, column 8.
            app.Send("MandatoryTargets {\"Targets\":[{\"X\":1,\"Y\":8,\"Direction\":\"RIGHT\"}]}");
            // The target shows as '#' at column 8 of row 1, matching the swapped lookup described
            // above.
            Assert.True(app.RunUntil(() => app.Show().Contains("row 1: . . . . . . . . # .")));
            // RIGHT prints as Direction=0 on the target icon, with animator State=3.
            Assert.Contains("TargetIcon  [animator State=3 IsValid=true Direction=0]", app.Show());

            // An EndTurn position message from the console makes the end-turn slider glow; the
            // check runs straight after Send with no wait.
            app.Send("ShipPosition {\"PlayerId\":1,\"Type\":\"EndTurn\"}");
            Assert.Contains("EndTurnGlow  [animator Glowing=true]", app.Show());
            // Dragging the slider to its end sends an EndTurn message and switches the glow off.
            app.Do("drag EndTurnSlider EndTurnSliderEnd");
            PlayLinkMessageShipPosition endTurn = app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.EndTurn);
            Assert.Equal(EShipType.EndTurn, endTurn.Type);
            Assert.Contains("EndTurnGlow  [animator Glowing=false]", app.Show());
        }
    }

    static int OverlayCells(App app, int state)
    {
        // Counts overlay cell clones whose printed animator State equals the given number; the
        // trailing space in the pattern stops State=1 from also matching State=10 and the like.
        return System.Text.RegularExpressions.Regex.Matches(app.Show(), "TargetOverlayCell\\(Clone\\)  \\[animator State=" + state + " ").Count;
    }

    [Fact]
    public void OverlayCellsOffTheEnemyGridHideAndShowAgainOnIt()
    {
        using (App app = Battle("ClashAtSea"))
        {
            app.Do("tap Player1ShipPanel/BattleshipPanel/RedAction");
            // The cross's two cells left of and above the corner cell fall off the grid.
            app.Do("drag TargetOverlayPattern EnemyGrid/Cells/GridCell[0]");
            // On corner cell 0 the five-cell cross splits as 2 invisible (off the grid) and 3
            // static (on it).
            Assert.Equal(2, OverlayCells(app, (int)ETargetIndicatorState.Invisible));
            Assert.Equal(3, OverlayCells(app, (int)ETargetIndicatorState.Static));
            // A state set while off the grid is the one shown back on it.
            foreach (TargetOverlayCell cell in UnityEngine.Object.FindObjectOfType<TargetOverlayPattern>().GetComponentsInChildren<TargetOverlayCell>())
                cell.SetAnimatorState(ETargetIndicatorState.Unknowned, true, EDirection.DOWN);
            // Index 55 is x 5, y 5, so all five cells are on the grid: none stays invisible and
            // all five show Unknowned.
            app.Do("drag TargetOverlayPattern EnemyGrid/Cells/GridCell[55]");
            Assert.Equal(0, OverlayCells(app, (int)ETargetIndicatorState.Invisible));
            Assert.Equal(5, OverlayCells(app, (int)ETargetIndicatorState.Unknowned));
        }
    }

    [Fact]
    public void TheOverlayFollowsASecondFingerOrTheMouse()
    {
        using (App app = Battle("ClashAtSea"))
        {
            app.Do("tap Player1ShipPanel/BattleshipPanel/RedAction");
            TargetOverlayPattern overlay = UnityEngine.Object.FindObjectOfType<TargetOverlayPattern>();
            InGameGridView enemy = GameManager.Instance.BattleView.EnemyGrid;
            // A simulated touch with fingerId 1 sits over cell (7, 2); a drag begun with pointerId
            // 1 makes the overlay follow that finger until its X and Y reach the cell.
            Input.SetTouches(new Touch { fingerId = 1, position = Cell(enemy, 7, 2).transform.position, phase = TouchPhase.Moved });
            overlay.OnBeginDrag(new PointerEventData(EventSystem.current) { pointerId = 1 });
            Assert.True(app.RunUntil(() => (overlay.X, overlay.Y) == (7, 2)));
            // Pointer up ends the drag, so the next drag can use another pointer.
            overlay.OnPointerUp(new PointerEventData(EventSystem.current) { pointerId = 1 });

            // Clearing the touches leaves only the mouse; pointerId -1 is Unity's left mouse
            // button, so the overlay follows the mouse position over cell (3, 6).
            Input.SetTouches();
            Input.PressMouseButton(0, Cell(enemy, 3, 6).transform.position);
            overlay.OnBeginDrag(new PointerEventData(EventSystem.current) { pointerId = -1 });
            Assert.True(app.RunUntil(() => (overlay.X, overlay.Y) == (3, 6)));
            overlay.OnPointerUp(new PointerEventData(EventSystem.current) { pointerId = -1 });
        }
    }

    [Fact]
    public void ACampaignEnemyShipPlacedLaterKeepsItsPanelDisabled()
    {
        // Four ships with no destroyer, so the destroyer can be added later.
        const string ships = "{\"Type\":\"AircraftCarrier\",\"Direction\":\"RIGHT\",\"X\":0,\"Y\":0},{\"Type\":\"Battleship\",\"Direction\":\"RIGHT\",\"X\":2,\"Y\":0}," +
                             "{\"Type\":\"Submarine\",\"Direction\":\"RIGHT\",\"X\":6,\"Y\":0},{\"Type\":\"PatrolBoat\",\"Direction\":\"RIGHT\",\"X\":8,\"Y\":0}";
        using (App app = App.Linked())
        {
            // The placement screen of a ClashAtSea campaign; the randomize button shows that
            // placement is on screen.
            app.Send("GameState {\"Screen\":\"CouchPlacement\",\"TurnState\":\"PlaceShip\",\"PlayerCount\":2,\"GameMode\":\"ClashAtSea\",\"BattleType\":\"Campaign\"," + Ressources + Strings + "}");
            Assert.True(app.RunUntil(() => app.Show().Contains("RandomizeButton"), 8f));
            // The opponent (PlayerId 1) reports only the four ships; the wait lets the message be
            // processed before the battle opens.
            app.Send("AllShips {\"PlayerId\":1,\"Count\":4,\"Ships\":[" + ships + "]}");
            app.Do("wait 0.6");
            // On the opponent's turn its panels show: the missing destroyer's is closed.
            app.Send(GameState("ClashAtSea", "Player2", ",\"BattleType\":\"Campaign\""));
            // Player2ShipPanel is shown on the opponent's turn, and its destroyer panel, with no
            // destroyer placed, sits in animator state 3.
            Assert.True(app.RunUntil(() => app.Show().Contains("Player2ShipPanel") && Line(app.Show(), "Player2ShipPanel", "DestroyerPanel") == "DestroyerPanel  [animator state=3]", 8f), app.Show());

            // The full five-ship list arrives later; after the wait the destroyer panel reads
            // state 4.
            app.Send("AllShips {\"PlayerId\":1,\"Count\":5,\"Ships\":[" + ships + ",{\"Type\":\"Destroyer\",\"Direction\":\"RIGHT\",\"X\":4,\"Y\":0}]}");
            app.Do("wait 0.8");
            Assert.Equal("DestroyerPanel  [animator state=4]", Line(app.Show(), "Player2ShipPanel", "DestroyerPanel"));
        }
    }

    [Fact]
    public void HelpPopupSwipePagesInClashAtSeaOnly()
    {
        using (App app = Battle("Classic"))
        {
            // In Classic the drag from the popup image to the close button is a swipe, and the
            // page title then reads Page 2.
            app.Do("tap HelpButton");
            app.Do("drag Image CloseButton");
            Assert.Contains("PageTitle  \"Screen_HelpPopup_Page2_Title\"", app.Show());
            app.Do("tap CloseButton");

            // Switching the mode to ClashAtSea with a new GameState; the popup then opens on Page
            // 1 and the same swipe moves it to Page 2.
            app.Send(GameState("ClashAtSea", "Player1"));
            app.Do("tap HelpButton");
            Assert.Contains("PageTitle  \"Screen_HelpPopup_Page1_Title\"", app.Show());
            app.Do("drag Image CloseButton");
            Assert.Contains("PageTitle  \"Screen_HelpPopup_Page2_Title\"", app.Show());
        }
    }

    [Fact]
    public void QuickChatAndPause()
    {
        using (App app = Battle("Classic"))
        {
            app.Do("tap EmoteButton");
            // Quick message 2 goes out with PlayerSide 0, the local player's side.
            app.Do("tap Message2");
            PlayLinkMessageInGameMessage sent = app.Received<PlayLinkMessageInGameMessage>(PlayLinkMessageType.InGameMessage);
            Assert.Equal(2, (int)sent.InGameMessage);
            Assert.Equal(0, sent.PlayerSide);

            // A message from side 1 is shown under Player2View, then disappears on its own within
            // four seconds.
            app.Send("InGameMessage {\"InGameMessage\":1,\"PlayerSide\":1}");
            Assert.True(app.RunUntil(() => app.Show().Contains("MessageText")));
            Assert.StartsWith("MessageText", Line(app.Show(), "Player2View", "MessageText"));
            Assert.True(app.RunUntil(() => !app.Show().Contains("MessageText"), 4f));

            app.Do("tap PauseButton");
            // The pause button does not open a popup itself: it sends an Options press and waits
            // for the console.
            Assert.Equal(InControl.InputControlType.Options, app.Received<PlayLinkMessageInput>(PlayLinkMessageType.PlayerInputPress).InputType);
            // The console answers with a GameState carrying the Pause popup, which shows the
            // resume button.
            app.Send(GameState("Classic", "Player1", ",\"Popup\":\"Pause\""));
            Assert.True(app.RunUntil(() => app.Show().Contains("ResumeButton")));
            app.Do("wait 1.5");
            // Resume reports a menu selection tagged with the Pause popup.
            app.Do("tap ResumeButton");
            Assert.Equal(GamePopup.Pause, app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuSelected).Popup);
        }
    }

    [Fact]
    public void RemoteGamesMirrorPlayerIdsOnGridsAndArrows()
    {
        // A Remote network state makes this device player 1.
        using (App app = Battle("Classic", ",\"NetworkState\":\"Remote\""))
        {
            Assert.Equal(1, GameManager.Instance.PlayerId);
            InGameBattleView view = GameManager.Instance.BattleView;
            // Console id 0 is this device's side in a Remote game: its shots land on the enemy grid.
            app.Send("GridState {\"PlayerId\":0,\"GridCheckSum\":10,\"GridCells\":[{\"X\":3,\"Y\":2,\"CellState\":\"HIT\"}]}");
            Assert.True(app.RunUntil(() => Cell(view.EnemyGrid, 3, 2).State == ECellState.HIT));
            // The local Grids[0] receives none of these cells.
            Assert.Empty(GameManager.Instance.Battle.Grids[0].Cells);

            app.Send("TorpedoArrow {\"PlayerId\":0,\"X\":4,\"Y\":4,\"Direction\":\"LEFT\"}");
            app.Send("TorpedoArrow {\"PlayerId\":1,\"X\":6,\"Y\":6,\"Direction\":\"LEFT\"}");
            // In this Remote game, an arrow with console id 0 shows on the player grid and one
            // with id 1 on the enemy grid.
            Assert.True(app.RunUntil(() => Arrow(view.PlayerGrid, 4, 4) && Arrow(view.EnemyGrid, 6, 6)));
            // Each arrow shows on one grid only.
            Assert.False(Arrow(view.EnemyGrid, 4, 4));
            Assert.False(Arrow(view.PlayerGrid, 6, 6));
        }
    }

    [Fact]
    public void AnEqualChecksumReplacesTheGridWholeAndAGameStateAtTheSameChecksumAsksForNothing()
    {
        using (App app = Battle("Classic"))
        {
            BattleGrid grid = GameManager.Instance.Battle.Grids[0];
            // Two cells at checksum 22.
            app.Send("GridState {\"PlayerId\":0,\"GridCheckSum\":22,\"GridCells\":[{\"X\":3,\"Y\":2,\"CellState\":\"HIT\"},{\"X\":7,\"Y\":5,\"CellState\":\"WATER\"}]}");
            Assert.True(app.RunUntil(() => grid.Cells.Count == 2));
            // A second state at the same checksum replaces the cell list instead of merging it:
            // the count drops from 2 to 1 and only (4, 7) HIT is left.
            app.Send("GridState {\"PlayerId\":0,\"GridCheckSum\":22,\"GridCells\":[{\"X\":4,\"Y\":7,\"CellState\":\"HIT\"}]}");
            Assert.True(app.RunUntil(() => grid.Cells.Count == 1));
            Assert.Equal((4, 7, ECellState.HIT), (grid.Cells[0].X, grid.Cells[0].Y, grid.Cells[0].State));

            int asked = app.Sent.Count(m => m.Type == PlayLinkMessageType.GridState);
            // A GameState whose P1GridChecksum equals the stored 22 must not ask for the grid; the
            // wait gives a request time to appear before counting.
            app.Send(GameState("Classic", "Player1", ",\"P1GridChecksum\":22"));
            app.Do("wait 0.3");
            Assert.Equal(asked, app.Sent.Count(m => m.Type == PlayLinkMessageType.GridState));
        }
    }

    [Fact]
    public void TheMissionSixTutorialSkipsItsFourActionStatus()
    {
        // Four actions, including the destroyer's red action (index 1) marked unavailable.
        const string status = "ShipActionStatus {\"PlayerId\":0,\"Count\":4,\"Actions\":[{\"Type\":\"Destroyer\",\"ActionIndex\":1,\"Available\":false}," +
                              "{\"Type\":\"Submarine\",\"ActionIndex\":1,\"Available\":false},{\"Type\":\"PatrolBoat\",\"ActionIndex\":0,\"Available\":true}," +
                              "{\"Type\":\"Battleship\",\"ActionIndex\":0,\"Available\":true}]}";
        using (App app = Battle("ClashAtSea", ",\"IsTutorial\":true,\"CurrentMissionIndex\":6"))
        {
            Assert.Equal(6, GameManager.Instance.MissionIndex);
            // At mission 6 of the tutorial the status is ignored: the wait passes and RedAction
            // still has no animator layer.
            app.Send(status);
            app.Do("wait 0.3");
            Assert.Equal("RedAction  [toggle off]", Line(app.Show(), "DestroyerPanel", "RedAction"));

            // At mission 5 the same status is applied, so RedAction gains animator layer 1.
            app.Send(GameState("ClashAtSea", "Player1", ",\"IsTutorial\":true,\"CurrentMissionIndex\":5"));
            app.Send(status);
            Assert.True(app.RunUntil(() => Line(app.Show(), "DestroyerPanel", "RedAction") == "RedAction  [animator layer 1] [toggle off]"));
        }
    }

    [Fact]
    public void EachGameStateSetsBothPlayersResources()
    {
        using (App app = Battle("ClashAtSea"))
        {
            // Each player's Resources holds white then red, copied from its Ressources entry.
            Assert.Equal(new[] { 5, 12 }, GameManager.Instance.Players[0].Resources);
            Assert.Equal(new[] { 1, 2 }, GameManager.Instance.Players[1].Resources);
            // The white counter's first digit shows 5 for player 0.
            Assert.Equal("FirstDigit  \"5\"", Line(app.Show(), "WhiteResources", "FirstDigit"));

            // A new GameState with other amounts; both arrays are checked right after Send, while
            // the display is waited for.
            app.Send("GameState {\"Screen\":\"CouchBattle\",\"TurnState\":\"ReadyToFire\",\"PlayerCount\":2,\"GameMode\":\"ClashAtSea\",\"PlayerTurn\":\"Player1\"," +
                     "\"Ressources\":[{\"WhiteRessources\":3,\"RedRessources\":4},{\"WhiteRessources\":7,\"RedRessources\":0}]" + Strings + "}");
            Assert.Equal(new[] { 3, 4 }, GameManager.Instance.Players[0].Resources);
            Assert.Equal(new[] { 7, 0 }, GameManager.Instance.Players[1].Resources);
            Assert.True(app.RunUntil(() => Line(app.Show(), "WhiteResources", "FirstDigit") == "FirstDigit  \"3\""));
        }
    }
}
