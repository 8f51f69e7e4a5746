/*
 * These tests open the console-driven menu screens (statistics, leaderboards, rewards and
 * settings). For each screen they check what the app asks the console for, how it shows the
 * answers and what it sends back on taps. Open starts a screen through a Generic GameState.
 * Entries builds leaderboard messages, and Shown and Rows read values out of the indented tree
 * printed by app.Show. Count and Sent check how many messages of a type the app has queued; Sent
 * requires an exact count, so an extra message fails a test.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

public class DataTests
{
    /// <summary>
    /// Appended after a comma inside every GameState, so it must begin with a field.
    /// </summary>
    const string Strings = App.GameStateStrings;
    /// <summary>
    /// The text shown in place of a value that does not apply.
    /// </summary>
    const string Irrelevant = "Menu_StatsScreen_Irrelevant";

    /// <summary>The console opens a generic menu screen; the screen's prefab is named after its ScreenMap key.</summary>
    static void Open(App app, string genericScreen)
    {
        // The screen is up once a clone named after it appears in the show output.
        app.Send("GameState {\"Screen\":\"Generic\",\"GenericScreen\":\"" + genericScreen + "\"," + Strings + "}");
        Assert.True(app.RunUntil(() => app.Show().Contains(genericScreen + "(Clone)")));
    }

    /// <summary>
    /// Looks up the translation in the current language, so expected texts follow whatever language
    /// is active.
    /// </summary>
    static string Tr(string term) { return LocalizationManager.GetTermTranslation(term); }

    static string Quoted(string text) { return "\"" + text + "\""; }

    /// <summary>
    /// What `show` prints after the object at the path (each name found below the one before), e.g.
    /// "\"7\"" or "[button, not interactable]"; null when the object is not shown.
    /// </summary>
    static string Shown(string show, params string[] path)
    {
        // Only '\r' is trimmed, so leading spaces keep each line's nesting depth.
        string[] lines = show.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        int at = 0;
        // -1 means nothing has matched yet, so the first name is searched through the whole
        // output.
        int depth = -1;
        string state = null;
        foreach (string name in path)
        {
            state = null;
            for (; at < lines.Length; at++)
            {
                int indent = lines[at].Length - lines[at].TrimStart().Length;
                // A line no deeper than the last match leaves that object's subtree, so the next
                // name was not found below it.
                if (depth >= 0 && indent <= depth)
                    return null;
                // A name and its printed state are separated by two spaces, e.g. "Value  \"7\""
                // splits into Value and "\"7\"".
                string[] parts = lines[at].Trim().Split(new[] { "  " }, 2, StringSplitOptions.None);
                if (parts[0] == name || parts[0] == name + "(Clone)")
                {
                    // An object printed with nothing after its name gives an empty string, not
                    // null.
                    state = parts.Length > 1 ? parts[1] : string.Empty;
                    depth = indent;
                    // The search for the next name starts just after the matched line.
                    at++;
                    break;
                }
            }
            if (state == null)
                return null;
        }
        // For path Stats, Accuracy, Value this is what is printed after the Value line that lies
        // under Accuracy, which lies under Stats.
        return state;
    }

    /// <summary>The leaderboard rows as `show` prints them: "on|rank|name|value" or "off|...".</summary>
    static List<string> Rows(string show)
    {
        List<string> rows = new List<string>();
        string[] lines = show.Split('\n').Select(l => l.Trim()).ToArray();
        for (int i = 0; i < lines.Length; i++)
        {
            if (!lines[i].StartsWith("LeaderboardRow(Clone)", StringComparison.Ordinal))
                continue;
            // A row is "on" when its own line shows its toggle on.
            string on = lines[i].Contains("[toggle on]") ? "on" : "off";
            // The next three lines are taken as rank, name and value, in that order; each must
            // have a state part after two spaces, and its quotes are stripped.
            string[] cells = lines.Skip(i + 1).Take(3).Select(l => l.Split(new[] { "  " }, 2, StringSplitOptions.None)[1].Trim('"')).ToArray();
            rows.Add(on + "|" + string.Join("|", cells));
        }
        return rows;
    }

    static string Entries(string filter, string type, string mode, params string[] rankNameValue)
    {
        // Each "rank|name|value" becomes one entry, e.g. "2|Bob|12" gives Rank 2, PlayerName Bob
        // and Value "12" as text; with no arguments the Entries array is empty.
        IEnumerable<string> entries = rankNameValue.Select(e => e.Split('|')).Select(e => "{\"Rank\":" + e[0] + ",\"PlayerName\":\"" + e[1] + "\",\"Value\":\"" + e[2] + "\"}");
        return "LeaderboardEntries {\"Filter\":\"" + filter + "\",\"Type\":\"" + type + "\",\"GameMode\":\"" + mode + "\",\"Entries\":[" + string.Join(",", entries) + "]}";
    }

    static int Count(App app, PlayLinkMessageType type) { return app.Sent.Count(m => m.Type == type); }

    /// <summary>Waits until the console has had count messages of the type from the app.</summary>
    static void Sent(App app, PlayLinkMessageType type, int count)
    {
        // Waits until at least count messages are queued, then requires exactly count.
        Assert.True(app.RunUntil(() => Count(app, type) >= count), "the app sent fewer than " + count + " " + type);
        Assert.Equal(count, Count(app, type));
    }

    [Fact]
    public void StatisticsAskForTheDataShowTheCountersAndTheMostUsedFleetAndPageThroughModes()
    {
        using (App app = App.Linked())
        {
            Open(app, "Statistics");
            // Opening the screen asks the console for statistics data.
            Assert.Equal(EDataRequestType.Statistics, app.Received<PlayLinkMessageRequestData>(PlayLinkMessageType.RequestData).DataType);

            app.Send("Statistics {\"CurrentGameModeNameLocKey\":\"Menu_Vs_Local_GameSetup_Mode_Classic\",\"NbLocalWon\":3,\"NbOnlineWon\":5,\"NbRedSpent\":12,\"NbWhiteSpent\":7,\"NbShipLost\":4,\"NbShipDestroyed\":9,\"NbDetected\":2,\"NbMissed\":21,\"NbHit\":14,\"Accuracy\":0.4,\"Score\":1234,\"NeedMostUsedFleet\":true,\"MostUsedFleetIndex\":2,\"MostUsedSkinIndex\":1}");
            string show = app.Show();
            Assert.Equal(Quoted(Tr("Menu_Vs_Local_GameSetup_Mode_Classic")), Shown(show, "Mode", "Name"));
            // Each row name is paired by position with the value it should show.
            string[] rows = { "LocalWon", "OnlineWon", "RedSpent", "WhiteSpent", "ShipsLost", "ShipsSunk", "Detected", "Missed", "Hit" };
            string[] values = { "3", "5", "12", "7", "4", "9", "2", "21", "14" };
            for (int i = 0; i < rows.Length; i++)
                Assert.Equal(Quoted(values[i]), Shown(show, "Stats", rows[i], "Value"));
            // Accuracy arrives as a fraction: 0.4 shows as 40.00%, formatted in the current
            // culture.
            Assert.Equal(Quoted((0.4f * 100).ToString("0.00", CultureInfo.CurrentCulture) + "%"), Shown(show, "Stats", "Accuracy", "Value"));
            // In versus modes the score is labelled as an Elo score.
            Assert.Equal(Quoted(Tr("Menu_Leaderboards_EloScore") + ": 1234"), Shown(show, "ProgressionScore"));
            // The test expects fleet index 2 to show the Tech fleet, and skin index 1 to pick that
            // fleet's second skin texture.
            FleetData tech = Resources.Load<FleetMap>("FleetMap")[EFleetType.Tech];
            Assert.Equal(Quoted(Tr(tech.FleetNameLocKey)), Shown(show, "MostUsedFleet", "Name"));
            Assert.Equal(tech.SkinData.FleetSkins[1].FleetSelectionTexture.name, UnityEngine.Object.FindObjectOfType<StatisticsScreen>().MostUsedFleetImage.texture.name);

            // Next sends Action2 as a game-mode request and Previous sends Action1; Sent waits for
            // both before the last one is read.
            app.Do("tap NextButton");
            Assert.Equal(InControl.InputControlType.Action2, app.Received<PlayLinkMessageInput>(PlayLinkMessageType.RequestNewGameMode).InputType);
            app.Do("tap PreviousButton");
            Sent(app, PlayLinkMessageType.RequestNewGameMode, 2);
            Assert.Equal(InControl.InputControlType.Action1, app.Received<PlayLinkMessageInput>(PlayLinkMessageType.RequestNewGameMode).InputType);
        }
    }

    [Fact]
    public void StatisticsZeroOrLessShowsTheIrrelevantTextAndTheCampaignScoreIsOutOf30()
    {
        using (App app = App.Linked())
        {
            Open(app, "Statistics");
            app.Received<PlayLinkMessageRequestData>(PlayLinkMessageType.RequestData);

            // Counts: only -1 is irrelevant; accuracy: zero is; campaign: a zero score still counts.
            app.Send("Statistics {\"CurrentGameModeNameLocKey\":\"Menu_Play_Campaign\",\"NbLocalWon\":0,\"NbOnlineWon\":-1,\"Accuracy\":0,\"Score\":0,\"NeedMostUsedFleet\":true,\"MostUsedFleetIndex\":-1,\"MostUsedSkinIndex\":-1}");
            string show = app.Show();
            Assert.Equal(Quoted("0"), Shown(show, "Stats", "LocalWon", "Value"));
            Assert.Equal(Quoted(Tr(Irrelevant)), Shown(show, "Stats", "OnlineWon", "Value"));
            Assert.Equal(Quoted(Tr(Irrelevant)), Shown(show, "Stats", "Accuracy", "Value"));
            // In the campaign the score is shown as progress out of 30, and 0 still prints as
            // 0/30.
            Assert.Equal(Quoted(Tr("Hero_Stat_Progression") + ": 0/30"), Shown(show, "ProgressionScore"));
            Assert.Equal(Quoted(Tr(Irrelevant)), Shown(show, "MostUsedFleet", "Name"));
            StatisticsScreen screen = UnityEngine.Object.FindObjectOfType<StatisticsScreen>();
            // With fleet index -1 the fleet name is the irrelevant text and the image is the
            // random-fleet texture.
            Assert.Same(screen.RandomFleetImage, screen.MostUsedFleetImage.texture);

            // Versus modes: an Elo of zero and a negative accuracy are irrelevant; no fleet hides the panel.
            app.Send("Statistics {\"CurrentGameModeNameLocKey\":\"Menu_Vs_Local_GameSetup_Mode_ClashAtSea\",\"Accuracy\":-0.5,\"Score\":0,\"NeedMostUsedFleet\":false}");
            show = app.Show();
            Assert.Equal(Quoted(Tr(Irrelevant)), Shown(show, "Stats", "Accuracy", "Value"));
            Assert.Equal(Quoted(Tr("Menu_Leaderboards_EloScore") + ": " + Tr(Irrelevant)), Shown(show, "ProgressionScore"));
            // With NeedMostUsedFleet false the most-used-fleet panel is not shown at all.
            Assert.Null(Shown(show, "MostUsedFleet"));
        }
    }

    [Fact]
    public void LeaderboardsListTheRowsSelectTheFirstSendTheChosenRowAndTheViewInputs()
    {
        using (App app = App.Linked())
        {
            Open(app, "Leaderboards");
            Assert.Equal(EDataRequestType.Leaderboards, app.Received<PlayLinkMessageRequestData>(PlayLinkMessageType.RequestData).DataType);

            app.Send(Entries("Friend", "NumberOfWins", "Classic", "1|Ann|15", "2|Bob|12", "3|Cid|9"));
            string show = app.Show();
            // The first row is selected as soon as the list arrives.
            Assert.Equal(new[] { "on|1|Ann|15", "off|2|Bob|12", "off|3|Cid|9" }, Rows(show));
            Assert.Equal(Quoted(Tr("Menu_Vs_Local_GameSetup_Mode_Classic")), Shown(show, "ModeButton", "Label"));
            Assert.Equal(Quoted(Tr("Menu_Leaderboards_Friends")), Shown(show, "FilterButton", "Label"));
            Assert.Equal(Quoted(Tr("Menu_Leaderboards_NumWins")), Shown(show, "TypeButton", "Label"));
            // That automatic selection is not reported to the console.
            Assert.Equal(0, Count(app, PlayLinkMessageType.MenuSelection));

            app.Do("tap Rows/LeaderboardRow[2]");
            PlayLinkMessageMenuSelection selection = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuSelection);
            // The tapped row's index goes out as MenuIndex, tagged with the leaderboard screen and
            // panel.
            Assert.Equal(2, selection.MenuIndex);
            Assert.Equal(GameGenericScreen.Leaderboards, selection.GenericScreenType);
            Assert.Equal("LeaderboardPanel", selection.PanelTypeName);

            app.Do("tap FilterButton");
            Sent(app, PlayLinkMessageType.Input, 1);
            // The filter button sends Action4 as a plain input, and the console answers with the
            // new view.
            Assert.Equal(InControl.InputControlType.Action4, app.Received<PlayLinkMessageInput>(PlayLinkMessageType.Input).InputType);

            // Logged gathers the log output while an empty list is shown, so the test can check
            // that an empty list throws nothing and leaves the screen open.
            string errors = App.Logged(() =>
            {
                app.Send(Entries("Overall", "EloScore", "ClashAtSea"));
                app.Do("wait 0.2");
            });
            Assert.Empty(Rows(app.Show()));
            Assert.DoesNotContain("Exception", errors);
            Assert.Contains("Leaderboards(Clone)", app.Show());

            // A view change from the empty list also selects the first new row.
            app.Do("tap FilterButton");
            // The same list as before, after the view change, gets its first row selected again.
            app.Send(Entries("Friend", "NumberOfWins", "Classic", "1|Ann|15", "2|Bob|12", "3|Cid|9"));
            Assert.Equal(new[] { "on|1|Ann|15", "off|2|Bob|12", "off|3|Cid|9" }, Rows(app.Show()));
        }
    }

    [Fact]
    public void LeaderboardRowsWhenAShorterListArrives()
    {
        using (App app = App.Linked())
        {
            Open(app, "Leaderboards");
            app.Received<PlayLinkMessageRequestData>(PlayLinkMessageType.RequestData);
            app.Send(Entries("Overall", "EloScore", "ClashAtSea", "1|Ann|1500", "2|Bob|1400", "3|Cid|1300"));
            app.Do("tap Rows/LeaderboardRow[2]");
            // The tapped row is the third of three; the shorter list below no longer holds it.
            Sent(app, PlayLinkMessageType.MenuSelection, 1);

            // The same view with fewer rows: the last chosen row is gone, so none is selected.
            app.Send(Entries("Overall", "EloScore", "ClashAtSea", "1|Ann|1510", "2|Bob|1400"));
            Assert.Equal(new[] { "off|1|Ann|1510", "off|2|Bob|1400" }, Rows(app.Show()));

            // After a view change the first new row is selected, without telling the console.
            app.Do("tap FilterButton");
            app.Send(Entries("Friend", "EloScore", "ClashAtSea", "1|Dee|900"));
            Assert.Equal(new[] { "on|1|Dee|900" }, Rows(app.Show()));
            // The automatic selection sends nothing, so the count stays at 1.
            Assert.Equal(1, Count(app, PlayLinkMessageType.MenuSelection));
        }
    }

    [Fact]
    public void RewardsShowTheLockedOnesAndAPickSendsItsIndex()
    {
        using (App app = App.Linked())
        {
            Open(app, "Rewards");
            // Before the console says what is unlocked, every reward looks locked.
            string show = app.Show();
            // Eight rewards, Reward0 to Reward7; animator layer 1 marks a locked one.
            for (int i = 0; i < 8; i++)
                Assert.Contains("[animator layer 1]", Shown(show, "Rewards", "Reward" + i));

            bool[] unlocks = { true, false, true, true, false, true, true, false };
            // Each flag unlocks the reward at the same index, which then loses animator layer 1.
            app.Send("UnlockedRewards {\"Unlocks\":[" + string.Join(",", unlocks.Select(u => u ? "true" : "false")) + "]}");
            show = app.Show();
            for (int i = 0; i < unlocks.Length; i++)
                Assert.Equal(!unlocks[i], Shown(show, "Rewards", "Reward" + i).Contains("[animator layer 1]"));

            // An unlocked reward sends its index and shows its name and image with no lock.
            app.Do("tap Reward6");
            PlayLinkMessageMenuSelection selection = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuSelection);
            Assert.Equal(6, selection.MenuIndex);
            Assert.Equal(GameGenericScreen.Rewards, selection.GenericScreenType);
            Assert.Equal("RewardsPanel", selection.PanelTypeName);
            show = app.Show();
            Assert.Equal(Quoted(Tr("Screen_Rewards_Reward6")), Shown(show, "Selection", "Name"));
            Assert.Equal("[image Reward_6]", Shown(show, "Selection", "Image"));
            Assert.Null(Shown(show, "Selection", "Lock"));

            // Reward 4 is locked, so its selection shows a lock.
            app.Do("tap Reward4");
            Sent(app, PlayLinkMessageType.MenuSelection, 2);
            Assert.Equal(4, app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuSelection).MenuIndex);
            Assert.NotNull(Shown(app.Show(), "Selection", "Lock"));
        }
    }

    [Fact]
    public void SettingsAskForTheValuesShowThemAndSendEachMove()
    {
        using (App app = App.Linked())
        {
            Open(app, "Settings");
            // Opening settings asks for the current values with MenuIndex -1.
            Sent(app, PlayLinkMessageType.MenuUpdateRequest, 1);
            PlayLinkMessageMenuSelection request = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuUpdateRequest);
            Assert.Equal(-1, request.MenuIndex);
            Assert.Equal(GameGenericScreen.Settings, request.GenericScreenType);

            // The texts fill the rows in order: 7 for music and 0 for sfx, which prints the Off
            // text and disables that row's left button.
            app.Send("Text {\"Texts\":[\"7\",\"0\"]}");
            string show = app.Show();
            Assert.Equal(Quoted("7"), Shown(show, "Music", "Value"));
            Assert.Equal(Quoted(Tr("OptionScreen_Vibration_Off")), Shown(show, "Sfx", "Value"));
            Assert.Equal("[button, not interactable]", Shown(show, "Sfx", "LeftButton"));

            // Each tap sends its row as MenuIndex (music 0, sfx 1, vibration 2); the music and sfx
            // moves set DoNotSubmit and the vibration move does not.
            string[] taps = { "Music/RightButton", "Sfx/RightButton", "Vibration/LeftButton" };
            for (int i = 0; i < taps.Length; i++)
            {
                app.Do("tap " + taps[i]);
                Sent(app, PlayLinkMessageType.MenuUpdateRequest, i + 2);
                request = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuUpdateRequest);
                Assert.Equal(i, request.MenuIndex);
                Assert.Equal(i < 2, request.DoNotSubmit);
            }
        }
    }

    [Fact]
    public void SettingsPopupControlsShowTheValuesAndSendTheMovesForThePopup()
    {
        using (App app = App.Linked())
        {
            // With the PauseSettings popup open, the value request is tagged with that popup.
            app.Send("GameState {\"Screen\":\"MainMenu\",\"Popup\":\"PauseSettings\"," + Strings + "}");
            Sent(app, PlayLinkMessageType.MenuUpdateRequest, 1);
            Assert.Equal(GamePopup.PauseSettings, app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuUpdateRequest).Popup);

            // 10 for music prints the Max text and disables the right button; 4 for sfx prints as
            // the number.
            app.Send("Text {\"Texts\":[\"10\",\"4\"]}");
            string show = app.Show();
            Assert.Equal(Quoted(Tr("OptionScreen_Music_Max")), Shown(show, "SettingsPopup", "Music", "Value"));
            Assert.Equal("[button, not interactable]", Shown(show, "SettingsPopup", "Music", "RightButton"));
            Assert.Equal(Quoted("4"), Shown(show, "SettingsPopup", "Sfx", "Value"));

            // In the popup a music move sends MenuIndex 0 with DoNotSubmit false, unlike the same
            // move on the settings screen.
            app.Do("tap SettingsPopup/Music/LeftButton");
            Sent(app, PlayLinkMessageType.MenuUpdateRequest, 2);
            PlayLinkMessageMenuSelection request = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuUpdateRequest);
            Assert.Equal(GamePopup.PauseSettings, request.Popup);
            Assert.Equal(0, request.MenuIndex);
            Assert.False(request.DoNotSubmit);
        }
    }
}
