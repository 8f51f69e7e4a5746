/*
 * Tests the couch results screen by feeding messages into a linked App and reading its `show`
 * text. GameState messages choose the screen, ResultStats fill one player's column, and
 * CampaignResultScreen opens the campaign popups. Button taps are checked through the messages the
 * app sends back. State builds each GameState by placing the caller's fields in front of the
 * shared Strings tail, and OpenResults waits for ResultsPanel before any assertion reads the
 * screen.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

public class ResultTests
{
    /// <summary>
    /// Placed directly after the caller's fields inside the braces, so every fields string passed
    /// to State ends with a comma.
    /// </summary>
    const string Strings = App.GameStateStrings;
    /// <summary>
    /// Sent outside the tutorial, 37 becomes mission 29 after the offset of eight, which is the
    /// index that shows the campaign finale.
    /// </summary>
    const string Campaign37 = "\"BattleType\":\"Campaign\",\"CurrentMissionIndex\":37,";

    static void State(App app, string fields)
    {
        app.Send("GameState {" + fields + Strings + "}");
    }

    static void OpenResults(App app, string fields = "")
    {
        State(app, "\"Screen\":\"CouchResult\"," + fields);
        // RunUntil returning false fails the test here, so callers can read the results screen
        // straight away.
        Assert.True(app.RunUntil(() => app.Show().Contains("ResultsPanel")));
    }

    /// <summary>The `show` lines of one player's column.</summary>
    static string Column(string show, int player)
    {
        // Player 1's column runs up to Player2Stats, and player 2's runs up to Buttons; if either
        // marker is absent, IndexOf gives -1 and Substring throws.
        int start = show.IndexOf("Player" + player + "Stats", StringComparison.Ordinal);
        int end = show.IndexOf(player == 1 ? "Player2Stats" : "Buttons", start, StringComparison.Ordinal);
        return show.Substring(start, end - start);
    }

    static string Tr(string term) { return LocalizationManager.GetTranslation(term); }

    [Fact]
    public void ResultStatsFillBothColumnsAndTheButtonsSendTheMenuIndex()
    {
        using (App app = App.Linked())
        {
            // Only player 1 is named in this test; the Ann expected in the first column is not
            // sent here.
            app.Send("PlayerInfo {\"PlayerId\":1,\"PlayerName\":\"Bob\",\"OnlineID\":\"\"}");
            // Accuracy 0.875 is expected as 87.5 formatted with two decimals in the current
            // culture, plus a percent sign.
            app.Send("ResultStats {\"PlayerId\":0,\"Side\":\"k_Player1\",\"HasWon\":true,\"ShipsDestroyed\":5,\"RemainingShips\":3,\"HitQuantity\":17,\"MissQuantity\":4,\"Accuracy\":0.875}");
            // An Accuracy of -1 is expected to show the Irrelevant term rather than a percentage.
            app.Send("ResultStats {\"PlayerId\":1,\"Side\":\"k_Player2\",\"HasWon\":false,\"ShipsDestroyed\":2,\"RemainingShips\":0,\"HitQuantity\":9,\"MissQuantity\":11,\"Accuracy\":-1}");
            OpenResults(app);

            string show = app.Show();
            string ann = Column(show, 1), bob = Column(show, 2);
            Assert.Contains("Name  \"Ann\"", ann);
            Assert.Contains("Winner", ann);
            foreach (string value in new[] { "5", "3", "17", "4", (87.5f).ToString("0.00", CultureInfo.CurrentCulture) + "%" })
                Assert.Contains("Value  \"" + value + "\"", ann);
            Assert.Contains("Name  \"Bob\"", bob);
            Assert.DoesNotContain("Winner", bob);
            foreach (string value in new[] { "2", "0", "9", "11", LocalizationManager.GetTermTranslation("Menu_StatsScreen_Irrelevant") })
                Assert.Contains("Value  \"" + value + "\"", bob);
            // A non-campaign battle shows the play-again button instead of the campaign one.
            Assert.DoesNotContain("CampaignButton1", show);

            // A ShipsDestroyed of -1 keeps only the winner marker: surrender labels and zeros.
            app.Send("ResultStats {\"PlayerId\":1,\"Side\":\"k_Player2\",\"HasWon\":true,\"ShipsDestroyed\":-1,\"HitQuantity\":9}");
            bob = Column(app.Show(), 2);
            Assert.Contains("Winner", bob);
            Assert.DoesNotContain("\"9\"", bob);
            Assert.Contains("Value  \"0%\"", bob);
            // Full stats after it show each label over its own value.
            app.Send("ResultStats {\"PlayerId\":1,\"Side\":\"k_Player2\",\"HasWon\":false,\"ShipsDestroyed\":2,\"RemainingShips\":0,\"HitQuantity\":9,\"MissQuantity\":11,\"Accuracy\":-1}");
            // The regex requires the hits label to be followed, after whitespace only, by its own
            // value, so labels and values stay paired after the surrender view.
            Assert.Matches("Label  \"" + Tr("VictoryScreen_NumHits") + "\"\\s+Value  \"9\"", Column(app.Show(), 2));

            // Play again is reported as a menu selection on the result screen with index 0.
            app.Do("tap PlayAgainButton");
            PlayLinkMessageMenuSelection selection = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuSelection);
            Assert.Equal(GameScreen.CouchResult, selection.ScreenType);
            Assert.Equal(0, selection.MenuIndex);
        }
    }

    [Fact]
    public void ResultStatsOfAnInvalidPlayerIdAreIgnored()
    {
        using (App app = App.Linked())
        {
            // Logged captures the log output during the send; a player id of -1 is rejected before
            // it reaches any column.
            string log = App.Logged(() => app.Send("ResultStats {\"PlayerId\":-1,\"Side\":\"k_Player1\",\"HasWon\":true,\"ShipsDestroyed\":4}"));
            Assert.Contains("Invalid player ID: -1", log);
            OpenResults(app);
            string show = app.Show();
            Assert.DoesNotContain("Winner", show);
            Assert.DoesNotContain("\"4\"", show);
        }
    }

    [Fact]
    public void CampaignFinaleAfterTheLastBattleShowsVictoryThenCredits()
    {
        using (App app = App.Linked())
        {
            // The battle's screen closes when the results open; the campaign is still known then.
            State(app, "\"Screen\":\"CouchBattle\"," + Campaign37);
            Assert.True(app.RunUntil(() => app.Show().Contains("InGame(Clone)")));
            app.Send("ResultStats {\"PlayerId\":0,\"Side\":\"k_Player1\",\"HasWon\":true,\"ShipsDestroyed\":5}");
            // The campaign fields are sent again with the results screen so that it shows the
            // campaign button.
            OpenResults(app, Campaign37);
            string show = app.Show();
            Assert.Contains("CampaignButton1", show);
            Assert.Contains("\"" + LocalizationManager.GetTermTranslation("Campaign_ResultScreenHUD_Continue") + "\"", show);
            Assert.DoesNotContain("PlayAgainButton", show);

            app.Send("CampaignResultScreen {\"panel\":\"Victory\"}");
            Assert.True(app.RunUntil(() => app.Show().Contains("VictoryPopup")));
            Assert.DoesNotContain("ResultsPanel", app.Show());
            app.Do("tap VictoryContinueButton");
            // The continue button is reported as an Action1 input under the MenuSelection message
            // type, not as a menu index.
            PlayLinkMessageInput input = app.Received<PlayLinkMessageInput>(PlayLinkMessageType.MenuSelection);
            Assert.Equal(InControl.InputControlType.Action1, input.InputType);
            Assert.DoesNotContain("VictoryPopup", app.Show());

            app.Send("CampaignResultScreen {\"panel\":\"Credits\"}");
            Assert.True(app.RunUntil(() => app.Show().Contains("CreditsPanel")));
            Assert.Contains("CreditsContinueButton", app.Show());
        }
    }

    [Fact]
    public void CampaignMissionIndexIsOffsetByEightOutsideTheTutorial()
    {
        using (App app = App.Linked())
        {
            // 29 sent outside the tutorial is mission 21: no finale.
            OpenResults(app, "\"BattleType\":\"Campaign\",\"CurrentMissionIndex\":29,");
            app.Send("CampaignResultScreen {\"panel\":\"Victory\"}");
            // A popup that never appears can't be polled for, so a fixed half-second wait stands
            // in before checking that it is absent.
            app.Do("wait 0.5");
            Assert.DoesNotContain("VictoryPopup", app.Show());

            // Tutorial indexes are kept as sent.
            State(app, "\"Screen\":\"CouchResult\",\"BattleType\":\"Campaign\",\"IsTutorial\":true,\"CurrentMissionIndex\":29,");
            app.Send("CampaignResultScreen {\"panel\":\"Victory\"}");
            Assert.True(app.RunUntil(() => app.Show().Contains("VictoryPopup")));
        }
    }

    [Fact]
    public void BackToTheMenuANewBattleStartsWithFreshGridsAndNoOldShips()
    {
        using (App app = App.Linked())
        {
            GameManager game = GameManager.Instance;
            // P1GridChecksum is expected to land in the first grid.
            State(app, "\"Screen\":\"CouchPlacement\",\"TurnState\":\"PlaceShip\",\"P1GridChecksum\":7,");
            Assert.True(app.RunUntil(() => app.Show().Contains("InGame(Clone)")));
            Assert.Equal(7, game.Battle.Grids[0].GridCheckSum);
            app.Send("ReadyStatusChange {\"Id\":0,\"Ready\":true}");
            Assert.True(game.Players[0].HasConfirmedShips.Value);
            // Baseline count of grid requests, so that only requests made after the return to the
            // menu count below.
            int requests = app.Sent.Count(m => m.Type == PlayLinkMessageType.GridState);

            OpenResults(app);
            // Returning to the main menu is expected to reset every grid's checksum to 0, empty
            // its cells, clear the ship confirmation and remove the placement grid manager.
            State(app, "\"Screen\":\"MainMenu\",");
            Assert.True(app.RunUntil(() => app.Show().Contains("MainMenu(Clone)")));
            Assert.DoesNotContain("InGame(Clone)", app.Show());
            Assert.All(game.Battle.Grids, grid => { Assert.Equal(0, grid.GridCheckSum); Assert.Empty(grid.Cells); });
            Assert.False(game.Players[0].HasConfirmedShips.Value);
            Assert.False(MonoSingleton<PlacementGridManager>.IsInstantiated);

            // The new battle's grid is behind the console's again, so the app asks for it.
            State(app, "\"Screen\":\"CouchPlacement\",\"TurnState\":\"PlaceShip\",\"P1GridChecksum\":3,");
            // The new checksum 3 differs from the reset 0, which is what triggers another
            // GridState request.
            Assert.True(app.RunUntil(() => app.Sent.Count(m => m.Type == PlayLinkMessageType.GridState) > requests));
        }
    }
}
