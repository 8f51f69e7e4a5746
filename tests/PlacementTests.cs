/*
 * Drives the app through ship placement as player 0 and checks both the grid drawn by Show and the
 * ship messages the app sends. Each case starts from Placement, which sends the console's fleet
 * choices and a PlaceShip game state, then waits for the controls. Gestures go through app.Do and
 * console replies through app.Send. Results are read back with Row on the text dump and with Sent
 * or Received on outgoing messages. The expected rows show a ship of length n with column Y
 * covering columns Y - (n - 1) / 2 onward.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Ship placement (InGame screen, placement view): drag, tap, rotate, remove, randomize, ready,
/// cancel and the console's AllShips, connected as player 0 with a saved profile and fleets chosen.
/// </summary>
public class PlacementTests
{
    /// <summary>
    /// A row of ten empty cells as Row returns it, with cells separated by single spaces.
    /// </summary>
    const string EmptyRow = ". . . . . . . . . .";

    /// <summary>Boots, connects as player 0 and opens couch placement; waits until the controls unlock.</summary>
    static App Placement()
    {
        App app = App.Linked();
        app.Send("FleetSelection {\"PlayerId\":0,\"FleetIndex\":0,\"SkinIndex\":0}");
        app.Send("FleetSelection {\"PlayerId\":1,\"FleetIndex\":0,\"SkinIndex\":0}");
        app.Send(GameState("PlaceShip"));
        // RandomizeButton listed as a button marks the unlocked controls; the wait has an 8f
        // limit, and on failure the message is the whole dump.
        Assert.True(app.RunUntil(() => app.Show().Contains("RandomizeButton  [button]"), 8f), app.Show());
        return app;
    }

    static string GameState(string turnState)
    {
        // Screen is fixed to CouchPlacement and only TurnState varies; the empty strings and the
        // two empty Ressources objects, one per player of PlayerCount 2, fill the remaining
        // fields.
        return "GameState {\"Screen\":\"CouchPlacement\",\"PanelTypeName\":\"\",\"InfoPopupLocKey\":\"\",\"ConfirmBtnText\":\"\",\"Ressources\":[{},{}]," +
               "\"TurnState\":\"" + turnState + "\",\"GameMode\":\"Classic\",\"VsMode\":\"VsPlayer\",\"NetworkState\":\"None\",\"PlayerCount\":2}";
    }

    /// <summary>The console's five ships for a player, X the row and Y the column, all facing right.</summary>
    static string AllShips(int playerId, bool skipPlacement = false)
    {
        // The five ships sit on rows 0, 2, 4, 6 and 8, so each can be checked on its own row of
        // the dump.
        return "AllShips {\"PlayerId\":" + playerId + ",\"Count\":5,\"SkipPlacement\":" + (skipPlacement ? "true" : "false") + ",\"Ships\":[" +
               "{\"Type\":\"AircraftCarrier\",\"Direction\":\"RIGHT\",\"X\":0,\"Y\":2}," +
               "{\"Type\":\"Battleship\",\"Direction\":\"RIGHT\",\"X\":2,\"Y\":1}," +
               "{\"Type\":\"Destroyer\",\"Direction\":\"RIGHT\",\"X\":4,\"Y\":6}," +
               "{\"Type\":\"Submarine\",\"Direction\":\"RIGHT\",\"X\":6,\"Y\":1}," +
               "{\"Type\":\"PatrolBoat\",\"Direction\":\"RIGHT\",\"X\":8,\"Y\":8}]}";
    }

    static PlayLinkMessageShipPosition[] Sent(App app, PlayLinkMessageType type)
    {
        // The cast assumes every message of the given type is a PlayLinkMessageShipPosition;
        // asking for a type that carries another class throws.
        return app.Sent.Where(m => m.Type == type).Select(m => (PlayLinkMessageShipPosition)m.Message).ToArray();
    }

    static string Row(string show, int row)
    {
        string prefix = "row " + row + ": ";
        // Lines are trimmed before matching, so the dump's indentation does not matter; First
        // throws when no such row is shown.
        return show.Split('\n').Select(l => l.Trim()).First(l => l.StartsWith(prefix)).Substring(prefix.Length);
    }

    [Fact]
    public void DraggingThePanelOntoTheGridPlacesTheShipAndSendsRowAsX()
    {
        using (App app = Placement())
        {
            string show = app.Show();
            Assert.Contains(show.Split('\n'), l => l.Contains("BattleshipPanel") && l.Contains("[button]"));
            Assert.Contains(show.Split('\n'), l => l.Contains("PatrolBoatPanel") && l.Contains("[button]"));
            Assert.All(Enumerable.Range(0, 10), r => Assert.Equal(EmptyRow, Row(show, r)));

            // Row 4, column 5; the ship is held two rows above the finger, so it lands on row 2.
            app.Do("drag BattleshipPanel GridAnchor[45]");
            PlayLinkMessageShipPosition placed = app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.PlacementShipOnGrid);
            // The held ship lands on row 2 with Y = 5; a battleship of length four then covers
            // columns 5 - 1 = 4 through 7, as the next row check shows.
            Assert.Equal((EShipType.Battleship, EDirection.RIGHT, 2, 5), (placed.Type, placed.Direction, placed.X, placed.Y));
            show = app.Show();
            Assert.Equal(". . . . # # # # . .", Row(show, 2));
            Assert.Contains("Battleship  [image", show);
        }
    }

    [Fact]
    public void TapsRotateInOrderAndThePanelPlacesAndRemoves()
    {
        using (App app = Placement())
        {
            app.Do("tap BattleshipPanel");
            PlayLinkMessageShipPosition placed = app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.PlacementShipOnGrid);
            // A tap on the panel places the battleship at (4, 4) facing right; 4 - (4 - 1) / 2 =
            // 3, so it covers columns 3 to 6 of row 4.
            Assert.Equal((EDirection.RIGHT, 4, 4), (placed.Direction, placed.X, placed.Y));
            Assert.Equal(". . . # # # # . . .", Row(app.Show(), 4));

            for (int i = 0; i < 4; i++)
                app.Do("tap Battleship");
            // One placement plus four rotation taps makes five PlacementShipOnGrid messages, each
            // rotation sent as a new placement with the new direction; the fourth tap comes back
            // to RIGHT.
            Assert.True(app.RunUntil(() => Sent(app, PlayLinkMessageType.PlacementShipOnGrid).Length >= 5));
            Assert.Equal(new[] { EDirection.RIGHT, EDirection.DOWN, EDirection.LEFT, EDirection.UP, EDirection.RIGHT },
                Sent(app, PlayLinkMessageType.PlacementShipOnGrid).Select(m => m.Direction).ToArray());

            app.Do("tap BattleshipPanel");
            // A tap on the panel of a ship already on the grid takes it off and sends its type as
            // PlacementShipRemovedFromGrid.
            PlayLinkMessageRemoveShip removed = app.Received<PlayLinkMessageRemoveShip>(PlayLinkMessageType.PlacementShipRemovedFromGrid);
            Assert.Equal(EShipType.Battleship, removed.Type);
            Assert.Equal(EmptyRow, Row(app.Show(), 4));
        }
    }

    [Fact]
    public void ADropOffTheGridOrOnAnotherShipIsNotPlaced()
    {
        using (App app = Placement())
        {
            app.Do("drag PatrolBoatPanel RandomizeButton");
            string show = app.Show();
            Assert.Empty(Sent(app, PlayLinkMessageType.PlacementShipOnGrid));
            Assert.All(Enumerable.Range(0, 10), r => Assert.Equal(EmptyRow, Row(show, r)));

            app.Do("tap BattleshipPanel");
            // GridAnchor[85] is row 8, column 5; lifted two rows as in the drag case, the
            // destroyer lands on row 6 covering columns 4 to 6.
            app.Do("drag DestroyerPanel GridAnchor[85]");
            Assert.True(app.RunUntil(() => Sent(app, PlayLinkMessageType.PlacementShipOnGrid).Length == 2));
            Assert.Equal(". . . . # # # . . .", Row(app.Show(), 6));

            // Dropped on the battleship's row, the destroyer goes back and its old place is sent.
            app.Do("drag Destroyer GridAnchor[45]");
            Assert.True(app.RunUntil(() => Sent(app, PlayLinkMessageType.PlacementShipOnGrid).Length == 3));
            PlayLinkMessageShipPosition back = Sent(app, PlayLinkMessageType.PlacementShipOnGrid).Last();
            // The third message returns the destroyer to (6, 5), its place before the drag, rather
            // than the refused drop point.
            Assert.Equal((EShipType.Destroyer, 6, 5), (back.Type, back.X, back.Y));
            show = app.Show();
            Assert.Equal(". . . # # # # . . .", Row(show, 4));
            Assert.Equal(". . . . # # # . . .", Row(show, 6));
        }
    }

    [Fact]
    public void RandomizeAllShipsReadyAndCancel()
    {
        using (App app = Placement())
        {
            app.Do("tap RandomizeButton");
            Assert.Equal(EShipType.Randomize, app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.SHIP_POS_DIR).Type);

            app.Send(AllShips(0));
            // Row 8 holds the last ship of AllShips, so its patrol boat in columns 8 and 9 shows
            // the whole fleet is drawn before the other rows are read.
            Assert.True(app.RunUntil(() => Row(app.Show(), 8) == ". . . . . . . . # #"));
            string show = app.Show();
            Assert.Equal("# # # # # . . . . .", Row(show, 0));
            Assert.Equal("# # # # . . . . . .", Row(show, 2));
            Assert.Equal(". . . . . # # # . .", Row(show, 4));
            Assert.Equal("# # # . . . . . . .", Row(show, 6));
            Assert.Contains("ReadySlider  [slider 0]", show);

            app.Do("drag ReadySlider SliderEnd");
            Assert.Equal(EShipType.Ready, app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.SHIP_POS_DIR).Type);
            app.Do("tap CancelButton");
            Assert.Equal(EShipType.Cancel, app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.SHIP_POS_DIR).Type);
            Assert.Contains("ReadySlider  [slider", app.Show());
        }
    }

    [Fact]
    public void ReadyAfterTheOpponentStartsTheBattleAndLocksCancel()
    {
        using (App app = Placement())
        {
            app.Send(AllShips(0));
            Assert.True(app.RunUntil(() => app.Show().Contains("ReadySlider  [slider 0]")));
            app.Send("ReadyStatusChange {\"Id\":1,\"Ready\":true}");
            app.Do("drag ReadySlider SliderEnd");
            // With the opponent already ready, player 0's Ready sets OnReadyReceived and locks
            // Cancel in its Ready animation state.
            Assert.True(PlacementGridManager.Instance.OnReadyReceived);
            Assert.Contains("CancelButton  [animator Ready=true] [button, not interactable]", app.Show());
        }
    }

    [Fact]
    public void APlacedShipFollowsTheSecondFingerAfterTheFirstLifts()
    {
        using (App app = Placement())
        {
            app.Do("tap BattleshipPanel");
            Assert.True(app.RunUntil(() => Row(app.Show(), 4) == ". . . # # # # . . ."));
            ShipGridImage ship = PlacementGridManager.Instance.GetShipByType(0, EShipType.Battleship);
            // Finger 1 is put over grid cell [7, 5], and a drag is begun and ended for pointer 1
            // with no input from the first finger.
            Input.SetTouches(new Touch { fingerId = 1, position = PlacementGridManager.Instance.GridCells[7, 5].transform.position, phase = TouchPhase.Moved });
            ship.OnBeginDrag(new PointerEventData(EventSystem.current) { pointerId = 1 });
            app.Do("wait 0.2");
            ship.OnEndDrag(new PointerEventData(EventSystem.current) { pointerId = 1 });
            Input.SetTouches();
            // The ship follows finger 1 to row 7 with Y = 5, covering columns 4 to 7.
            Assert.True(app.RunUntil(() => Row(app.Show(), 7) == ". . . . # # # # . ."), app.Show());
        }
    }

    [Fact]
    public void BothReadyThenReadyToFireShowsTheBattleViewWithTheShips()
    {
        using (App app = Placement())
        {
            app.Send(AllShips(0));
            Assert.True(app.RunUntil(() => app.Show().Contains("ReadySlider  [slider 0]")));
            app.Do("drag ReadySlider SliderEnd");
            app.Send("ReadyStatusChange {\"Id\":0,\"Ready\":true}");
            app.Send("ReadyStatusChange {\"Id\":1,\"Ready\":true}");
            // Both players ready plus a ReadyToFire state, followed by both fleets, take the
            // screen from placement to the battle view.
            app.Send(GameState("ReadyToFire"));
            app.Send(AllShips(0));
            app.Send(AllShips(1));
            Assert.True(app.RunUntil(() => !app.Show().Contains("PlaceShipsView")), app.Show());
            InGameScreen screen = UnityEngine.Object.FindObjectOfType<InGameScreen>();
            Assert.True(screen.Battle.gameObject.activeSelf);
            // The true argument counts inactive images too, so all five ships of AllShips must be
            // under the player grid.
            Assert.Equal(5, screen.Battle.PlayerGrid.GetComponentsInChildren<ShipGridImage>(true).Length);
        }
    }

    [Fact]
    public void AllShipsWithSkipPlacementSkipsIt()
    {
        using (App app = Placement())
        {
            app.Send(AllShips(0, skipPlacement: true));
            // With SkipPlacement true the ship panels go away without any ready step, and all five
            // ships are in the battle grid.
            Assert.True(app.RunUntil(() => !app.Show().Contains("ShipPanels")), app.Show());
            InGameScreen screen = UnityEngine.Object.FindObjectOfType<InGameScreen>();
            Assert.Equal(5, screen.Battle.PlayerGrid.GetComponentsInChildren<ShipGridImage>(true).Length);
        }
    }
}
