/*
 * Covers the link between the app and a console: discovery and connection, first-time profile
 * creation and its reuse after a restart, the player 2 default profile, a room-full disconnect,
 * and the syncing popup. Each test builds its own App, reaches the console with Connect or
 * StartConsole, and sends console messages with Send. Passing an earlier DataPath to the App
 * constructor restarts on the same data, so PlayerPrefs saved in the first run carry over.
 */
using System;
using I2.Loc;
using UnityEngine;
using Xunit;

public class LinkTests
{
    /// <summary>
    /// The brace is left open so a test can append fields such as MessageBehind and then close it
    /// with "}".
    /// </summary>
    private const string MainMenuState = "GameState {\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"InfoPopupLocKey\":\"\",\"ConfirmBtnText\":\"\",\"Ressources\":[{},{}]";

    /// <summary>
    /// Wraps text in double quotes, matching how the dump shows text values.
    /// </summary>
    private static string Quoted(string text) { return "\"" + text + "\""; }

    [Fact]
    public void SearchListsTheConsoleAndConnectSendsTheLinkChecks()
    {
        using (App app = new App())
        {
            // Connecting sends a NetworkTest and a VersionValidation message, and the test checks
            // both.
            app.Connect();
            Assert.NotNull(app.Received(PlayLinkMessageType.NetworkTest));
            Assert.NotNull(app.Received<PlayLinkMessageVersionValidation>(PlayLinkMessageType.VersionValidation));
        }
    }

    [Fact]
    public void SearchWithNoConsoleEndsInNoResultAndRefreshListsAConsoleStartedMeanwhile()
    {
        using (App app = new App())
        {
            // Discovery probes a loopback address where no console listens.
            Environment.SetEnvironmentVariable("PLAYLINK_DISCOVERY_ADDRESS", "127.255.0." + System.Random.Shared.Next(2, 254));
            app.Do("tap StartButton");
            app.Do("tap SearchButton");
            // With nothing at the probed address, the search ends on the no-result view and lists
            // no console.
            Assert.True(app.RunUntil(() => app.Show().Contains("ConnectionNoResult")));
            Assert.DoesNotContain("TestConsole", app.Show());

            // A console started after the failed search is found once Refresh is tapped.
            app.StartConsole();
            app.Do("tap RefreshButton");
            Assert.True(app.RunUntil(() => app.Show().Contains("TestConsole")));
            Assert.Contains("ConnectionList", app.Show());
        }
    }

    [Fact]
    public void FirstConnectionCreatesTheProfileAndARestartSendsTheSavedOne()
    {
        string dataPath;
        using (App app = new App())
        {
            // Kept so that the second App below can start on the same data folder.
            dataPath = app.DataPath;
            app.Connect();
            app.Send("Connection {\"PlayerId\":0}");
            // With no saved profile, the first Connection opens EditProfile for this device.
            Assert.True(app.RunUntil(() => app.Show().Contains("0 - Screen: EditProfile(Clone)")));
            app.Send(MainMenuState + "}");

            // An empty name can't be confirmed.
            Assert.Contains("OkButton  [button, not interactable]", app.Show());
            Assert.Contains("OkButton is not interactable", app.Do("tap OkButton"));
            Assert.Null(app.Received(PlayLinkMessageType.PlayerInfo));

            // The name Ada and avatar 2 are sent in PlayerInfo and also saved to PlayerPrefs, and
            // the main menu then opens.
            app.Do("type NameField Ada");
            app.Do("tap Avatar2");
            app.Do("tap OkButton");
            PlayLinkMessagePlayerInfo info = app.Received<PlayLinkMessagePlayerInfo>(PlayLinkMessageType.PlayerInfo);
            Assert.Equal("Ada", info.PlayerName);
            Assert.Equal(2, info.DefaultAvatarIndex);
            Assert.Equal("Ada", PlayerPrefs.GetString("PlayerName"));
            Assert.Equal(2, PlayerPrefs.GetInt("AvatarIndex"));
            Assert.Contains("0 - Screen: MainMenu(Clone)", app.Show());
        }

        // Restarted on the same data, the app sends the saved profile as soon as the Connection
        // arrives, and EditProfile does not open.
        using (App app = new App(dataPath))
        {
            app.Connect();
            app.Send("Connection {\"PlayerId\":0}");
            PlayLinkMessagePlayerInfo info = app.Received<PlayLinkMessagePlayerInfo>(PlayLinkMessageType.PlayerInfo);
            Assert.Equal("Ada", info.PlayerName);
            Assert.Equal(2, info.DefaultAvatarIndex);
            Assert.DoesNotContain("EditProfile", app.Show());
        }
    }

    [Fact]
    public void CancelCreatesTheDefaultProfileForPlayer2Only()
    {
        using (App app = new App())
        {
            app.Connect();
            app.Send("Connection {\"PlayerId\":0}");
            Assert.True(app.RunUntil(() => app.Show().Contains("0 - Screen: EditProfile(Clone)")));
            // For player 0, Cancel is disabled and back leaves the profile screen open.
            Assert.Contains("CancelButton  [button, not interactable]", app.Show());
            app.Do("back");
            Assert.Contains("0 - Screen: EditProfile(Clone)", app.Show());
        }

        using (App app = new App())
        {
            app.Connect();
            app.Send("Connection {\"PlayerId\":1}");
            Assert.True(app.RunUntil(() => app.Show().Contains("0 - Screen: EditProfile(Clone)")));
            app.Send(MainMenuState + "}");
            // For player 1, Cancel sends a default PlayerInfo with the Player2 translation as the
            // name and avatar 0, and saves that name to PlayerPrefs.
            app.Do("tap CancelButton");
            PlayLinkMessagePlayerInfo info = app.Received<PlayLinkMessagePlayerInfo>(PlayLinkMessageType.PlayerInfo);
            Assert.Equal(1, info.PlayerId);
            Assert.Equal(LocalizationManager.GetTranslation("Menu_SelectFleet_Player2"), info.PlayerName);
            Assert.Equal(0, info.DefaultAvatarIndex);
            Assert.Equal(info.PlayerName, PlayerPrefs.GetString("PlayerName"));
        }
    }

    [Fact]
    public void RoomFullDisconnectShowsItsTextsUntilBackToPressStart()
    {
        using (App app = new App())
        {
            string fullTitle = Quoted(LocalizationManager.GetTermTranslation("Popup_RoomFull_Title"));
            string fullText = Quoted(LocalizationManager.GetTermTranslation("Popup_RoomFull_Text"));
            app.Connect();
            // The Connection reports a disconnect with reason Full before the console drops the
            // link, so the Title screen shows the room-full title and text.
            app.Send("Connection {\"PlayerId\":0,\"HasDisconnected\":true,\"Reason\":\"Full\"}");
            app.Console.Drop();
            Assert.True(app.RunUntil(() => app.Show().Contains("Disconnected")));
            string screen = app.Show();
            Assert.Contains("0 - Screen: Title(Clone)", screen);
            Assert.Contains(fullTitle, screen);
            Assert.Contains(fullText, screen);

            // Back returns to the view that shows the StartButton.
            app.Do("tap BackButton");
            Assert.Contains("StartButton", app.Show());

            // With the reason cleared, a plain drop later shows the Title's own disconnect texts.
            app.Connect();
            app.Send("Connection {\"PlayerId\":0}");
            Assert.True(app.RunUntil(() => app.Show().Contains("0 - Screen: EditProfile(Clone)")));
            app.Console.Drop();
            Assert.True(app.RunUntil(() => app.Show().Contains("Disconnected")));
            Assert.DoesNotContain(fullTitle, app.Show());
            Assert.DoesNotContain(fullText, app.Show());
        }
    }

    [Fact]
    public void TwentyMessagesBehindShowsSyncingAndLessHidesIt()
    {
        using (App app = new App())
        {
            app.Connect();
            app.Send("Connection {\"PlayerId\":0}");
            // A MessageBehind of 20 opens the Syncing popup, and the 19 sent next closes it again.
            app.Send(MainMenuState + ",\"MessageBehind\":20}");
            Assert.True(app.RunUntil(() => app.Show().Contains("ModalPopup: Syncing(Clone)")));

            app.Send(MainMenuState + ",\"MessageBehind\":19}");
            Assert.True(app.RunUntil(() => !app.Show().Contains("Syncing(Clone)")));
        }
    }
}
