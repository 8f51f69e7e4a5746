/*
 * Drives the menu screens and popups through console GameState messages, then checks both the dump
 * from Show and the messages the app sends back. State builds a GameState from the test's fields
 * plus default empty strings, and Generic adds a generic screen and panel on top of that. Shows
 * waits until some text appears. Answer and Selection run a command and wait for a new message of
 * a given type. The dump lists screens by layer, with 0 for screens, 1 for the hud and 2 for
 * popups, and the assertions match on those lines.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using Xunit;

/// <summary>
/// The menus and popups the console opens with its GameState messages (ScreenManagerEx.OnGameStateMessage).
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Defaults that every GameState gets unless the test's fields name the same key; Ressources
    /// comes last and is never removed.
    /// </summary>
    const string Strings = "\"InfoPopupLocKey\":\"\",\"ConfirmBtnText\":\"\",\"Ressources\":[{},{}]";

    /// <summary>Sends a GameState with the given fields (the loc key and button text empty unless given).</summary>
    static void State(App app, string fields)
    {
        string strings = Strings;
        // Dropping a default entry together with its comma keeps a key from appearing twice. With
        // fields naming InfoPopupLocKey, strings becomes "ConfirmBtnText":"","Ressources":[{},{}].
        // Both removable keys sit before Ressources, so each removal takes its trailing comma.
        if (fields.Contains("InfoPopupLocKey"))
            strings = strings.Replace("\"InfoPopupLocKey\":\"\",", string.Empty);
        if (fields.Contains("ConfirmBtnText"))
            strings = strings.Replace("\"ConfirmBtnText\":\"\",", string.Empty);
        app.Send("GameState {" + fields + "," + strings + "}");
    }

    static void Generic(App app, string genericScreen, string panel = "", string more = "")
    {
        // more is appended after PanelTypeName and must begin with a comma; the unmapped-screen
        // test passes a Popup field this way.
        State(app, "\"Screen\":\"Generic\",\"GenericScreen\":\"" + genericScreen + "\",\"PanelTypeName\":\"" + panel + "\"" + more);
    }

    static void Shows(App app, string text)
    {
        // On failure, the message carries the full dump so the missing text can be compared with
        // what was shown.
        Assert.True(app.RunUntil(() => app.Show().Contains(text)), "no " + text + " in:\n" + app.Show());
    }

    /// <summary>Runs the command (a tap when only a name is given) and returns the message of that type it sent.</summary>
    static T Answer<T>(App app, string command, PlayLinkMessageType type) where T : PlayLinkMessage
    {
        // Counts earlier messages of this type, so only a message sent after the command can end
        // the wait.
        int before = app.Sent.Count(m => m.Type == type);
        // A command that contains a space, such as drag ConfirmSlider SliderEnd, runs as written;
        // a bare name like HardButton becomes tap HardButton.
        app.Do(command.Contains(' ') ? command : "tap " + command);
        Assert.True(app.RunUntil(() => app.Sent.Count(m => m.Type == type) > before), command + " sent no " + type);
        // The cast throws if the message found under this type is not a T.
        return (T)app.Received(type);
    }

    static PlayLinkMessageMenuSelection Selection(App app, string command, PlayLinkMessageType type = PlayLinkMessageType.MenuSelection)
    {
        // Most screens answer with MenuSelection; the Difficulty popup test passes MenuSelected
        // instead.
        return Answer<PlayLinkMessageMenuSelection>(app, command, type);
    }

    static string Tr(string term) { return LocalizationManager.GetTermTranslation(term); }

    [Fact]
    public void MainMenuShowsWithTheHudItsEntriesSendTheirIndexAndBackOpensTheQuitPopup()
    {
        using (App app = App.Linked())
        {
            // With one player in the main menu, the connected-devices hud shows on layer 1 with
            // the linked profile's name.
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1");
            Shows(app, "0 - Screen: MainMenu(Clone)");
            Assert.Contains("1 - Hud: ConnectedDevicesHud(Clone)", app.Show());
            Assert.Contains("Name  \"Ann\"", app.Show());

            // The entries take input two seconds after the menu first opens.
            app.Do("wait 2");
            // OptionsButton reports the MainMenu screen with index 2.
            PlayLinkMessageMenuSelection selection = Selection(app, "OptionsButton");
            Assert.Equal(GameScreen.MainMenu, selection.ScreenType);
            Assert.Equal(2, selection.MenuIndex);

            // Back from the main menu opens the generic popup with the exit text.
            app.Do("back");
            Shows(app, "2 - Popup: GenericPopup(Clone)");
            Assert.Contains(Tr("Popup_Exit_App_Text"), app.Show());
        }
    }

    [Fact]
    public void SimpleMenusShowAndTheirButtonsSendTheirScreenAndIndex()
    {
        using (App app = App.Linked())
        {
            Generic(app, "Profile");
            Shows(app, "0 - Screen: Profile(Clone)");
            // Generic screens report GenericScreenType instead of ScreenType; RewardsButton on
            // Profile is index 2.
            PlayLinkMessageMenuSelection selection = Selection(app, "RewardsButton");
            Assert.Equal(GameGenericScreen.Profile, selection.GenericScreenType);
            Assert.Equal(2, selection.MenuIndex);

            Generic(app, "Credits");
            // The Credits screen appears in the dump as Credit(Clone), and its back button sends
            // the Action2 input.
            Shows(app, "0 - Screen: Credit(Clone)");
            Assert.Equal(InControl.InputControlType.Action2, Answer<PlayLinkMessageInput>(app, "BackButton", PlayLinkMessageType.Input).InputType);
        }
    }

    [Fact]
    public void GameModeMenuOpensTheNamedPanelAndTheCampaignPanelLocksHighlightsAndConfirmsMissions()
    {
        using (App app = App.Linked())
        {
            // Generic Play with the CouchVersusPanel name opens that panel; ClashAtSea reports the
            // panel name and index 1.
            Generic(app, "Play", "CouchVersusPanel");
            Shows(app, "ClashAtSeaButton");
            PlayLinkMessageMenuSelection mode = Selection(app, "ClashAtSeaButton");
            Assert.Equal("CouchVersusPanel", mode.PanelTypeName);
            Assert.Equal(1, mode.MenuIndex);
            // Back is refused while the chosen mode is pending, and the mode buttons stay usable.
            app.Do("back");
            Assert.Contains("ClassicButton  [button]", app.Show());

            // The same Play screen with CampaignPanel swaps in the mission list and its confirm
            // slider.
            Generic(app, "Play", "CampaignPanel");
            Shows(app, "ConfirmSlider");
            Assert.DoesNotContain("ClashAtSeaButton", app.Show());

            // Missions 4 to 8 locked: the last unlocked one (index 2) is highlighted and may be started.
            app.Send("MenuLockState {\"Screen\":\"Generic\",\"Count\":8,\"MenuElements\":[false,false,false,true,true,true,true,true]}");
            // Polls for a MenuSelection with DoNotSubmit set, the highlight that the lock state
            // triggers, then reads it back: Campaign, CampaignPanel, index 2, with mission 03's
            // title shown.
            Assert.True(app.RunUntil(() => app.Received(PlayLinkMessageType.MenuSelection) is PlayLinkMessageMenuSelection s && s.DoNotSubmit));
            PlayLinkMessageMenuSelection highlight = (PlayLinkMessageMenuSelection)app.Received(PlayLinkMessageType.MenuSelection);
            Assert.Equal(GameGenericScreen.Campaign, highlight.GenericScreenType);
            Assert.Equal("CampaignPanel", highlight.PanelTypeName);
            Assert.Equal(2, highlight.MenuIndex);
            Assert.Contains(Tr("Screen_CampaignMission03_Title"), app.Show());

            // Tapping a mission only highlights it: DoNotSubmit is set and MenuIndex is the
            // toggle's index.
            PlayLinkMessageMenuSelection second = Selection(app, "MissionToggle[1]");
            Assert.True(second.DoNotSubmit);
            Assert.Equal(1, second.MenuIndex);
            int releases = 0;
            // Subscribed before the drag so that the release the drag causes is counted.
            UnityEngine.Object.FindObjectOfType<GarraRel.UI.SmartSlider>().onPointerUp += slider => releases++;
            // Dragging the slider to its end submits the highlighted mission, with DoNotSubmit
            // false and index 1.
            PlayLinkMessageMenuSelection start = Selection(app, "drag ConfirmSlider SliderEnd");
            Assert.False(start.DoNotSubmit);
            Assert.Equal(1, start.MenuIndex);
            // The slider stays at its end, and the completed drag still ends the press.
            Assert.Equal(1, releases);

            // A locked mission is highlighted but can't be started.
            PlayLinkMessageMenuSelection locked = Selection(app, "MissionToggle[7]");
            Assert.True(locked.DoNotSubmit);
            Assert.Equal(7, locked.MenuIndex);
            // The slider stays at 1 from the earlier start but cannot be used on the locked
            // mission.
            Assert.Contains("ConfirmSlider  [slider 1, not interactable]", app.Show());
        }
    }

    [Fact]
    public void OnlineSearchPanelFollowsTheStatusAndShowsTheOpponent()
    {
        using (App app = App.Linked())
        {
            Generic(app, "MultiplayerSelectPublicPrivate");
            Shows(app, "0 - Screen: MultiplayerSelectPublicPrivate(Clone)");
            // PrivateButton on the public/private choice reports index 1.
            Assert.Equal(1, Selection(app, "PrivateButton").MenuIndex);

            Generic(app, "MultiplayerSearchPlayer", "SearchPlayerPanel");
            Shows(app, Tr("Menu_Vs_Online_Matchmaking_Searching"));
            // An OnlineStatusUpdate alone changes the search text; the invite button then sends
            // the Action1 input.
            app.Send("OnlineStatusUpdate {\"Status\":\"WaitingForFriends\",\"IsPublic\":false}");
            Shows(app, Tr("OnlinePlayScreen_WaitingFriends"));
            Assert.Equal(InControl.InputControlType.Action1, Answer<PlayLinkMessageInput>(app, "InviteButton", PlayLinkMessageType.Input).InputType);
            // The panel hidden and shown again within the second still takes an invite.
            Generic(app, "MultiplayerSearchPlayer", "MultiplayerSelectMode");
            Generic(app, "MultiplayerSearchPlayer", "SearchPlayerPanel");
            Shows(app, "InviteButton");
            Answer<PlayLinkMessageInput>(app, "InviteButton", PlayLinkMessageType.Input);

            // A PlayerInfo for player 1 shows the opponent's name and disables inviting.
            app.Send("PlayerInfo {\"PlayerId\":1,\"PlayerName\":\"Bob\",\"DefaultAvatarIndex\":1,\"OnlineID\":\"bob\"}");
            Shows(app, "Name  \"Bob\"");
            Assert.Contains("InviteButton  [button, not interactable]", app.Show());
        }
    }

    [Fact]
    public void PopupsOpenWithTheirTextAnswerAndCloseWithoutAPopup()
    {
        using (App app = App.Linked())
        {
            // Shared main-menu fields; each state below adds its own popup field after the
            // trailing comma.
            const string Menu = "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1,";
            State(app, Menu + "\"Popup\":\"Difficulty\"");
            Shows(app, "2 - Popup: DifficultyPopup(Clone)");
            // The Difficulty popup answers with MenuSelected, not MenuSelection; Hard is index 2.
            PlayLinkMessageMenuSelection difficulty = Selection(app, "HardButton", PlayLinkMessageType.MenuSelected);
            Assert.Equal(GamePopup.Difficulty, difficulty.Popup);
            Assert.Equal(2, difficulty.MenuIndex);

            State(app, Menu + "\"Popup\":\"PauseSettings\"");
            Shows(app, "2 - Popup: SettingsPopup(Clone)");
            // Opening the settings popup makes the app send a MenuUpdateRequest with index -1.
            Assert.Equal(-1, app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuUpdateRequest).MenuIndex);

            // Popup None closes whatever popup is open.
            State(app, Menu + "\"Popup\":\"None\"");
            Assert.True(app.RunUntil(() => !app.Show().Contains("Popup(Clone)")));

            // InfoPopupLocKey here replaces State's empty default, and the popup shows that term's
            // translation.
            State(app, Menu + "\"Popup\":\"InGameConfirm\",\"InfoPopupLocKey\":\"Popup_LookAtTV\"");
            Shows(app, Tr("Popup_LookAtTV"));
            app.Do("wait 0.5");
            // After the half-second wait, NoButton reports InGameConfirm with index 1.
            PlayLinkMessageMenuSelection confirm = Selection(app, "NoButton");
            Assert.Equal(GamePopup.InGameConfirm, confirm.Popup);
            Assert.Equal(1, confirm.MenuIndex);

            State(app, Menu + "\"Popup\":\"Info\",\"InfoPopupLocKey\":\"Popup_RoomFull_Text\"");
            Shows(app, Tr("Popup_RoomFull_Text"));
            // The Info and generic popups are the same GenericPopup instance, so closing with None
            // removes it for both.
            Assert.Same(ScreenManager.Instance.GetScreen<GenericPopup>(EScreen.GenericPopup), ScreenManager.Instance.GetScreen<GenericPopup>(EScreen.InfoPopup));
            State(app, Menu + "\"Popup\":\"None\"");
            Assert.True(app.RunUntil(() => !app.Show().Contains("GenericPopup(Clone)")));

            // The use-controller popup follows its own flag rather than the Popup field, opening
            // on true and closing on false.
            State(app, Menu + "\"NeedUseControllerPopup\":true");
            Shows(app, "2 - Popup: UseControllerPopup(Clone)");
            State(app, Menu + "\"NeedUseControllerPopup\":false");
            Assert.True(app.RunUntil(() => !app.Show().Contains("UseControllerPopup(Clone)")));
        }
    }

    [Fact]
    public void InstantShowsOfAScreenInOneFrameMakeOneAndAGroupShowsEveryScreenAskedForInIt()
    {
        using (App app = App.Linked())
        {
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1");
            Shows(app, "0 - Screen: MainMenu(Clone)");
            ScreenManager screens = ScreenManager.Instance;
            List<EScreen> shown = new List<EScreen>();
            screens.OnScreenShow += screen => shown.Add(screen.ScreenId);
            // Two instant shows of the same popup in one frame leave a single screen on the popup
            // layer after 0.2.
            screens.ShowInstant(EScreen.HotSpotInfo);
            screens.ShowInstant(EScreen.HotSpotInfo);
            app.Do("wait 0.2");
            Assert.Single(screens.GetAllScreenFromLayer(EScreenLayers.Popup));

            // An instant show in a group is not waited for; a show asked for once the others are created is.
            screens.BeginScreenGroup();
            // Inside the group come an instant use-controller show, a settings show, and a
            // difficulty show after 0.2; once the group ends, the test expects show events for
            // both settings and difficulty.
            screens.ShowInstant(EScreen.UseControllerPopup);
            screens.Show(EScreen.SettingsPopup);
            app.Do("wait 0.2");
            screens.Show(EScreen.DifficultyPopup);
            screens.EndScreenGroup();
            Assert.True(app.RunUntil(() => shown.Contains(EScreen.SettingsPopup) && shown.Contains(EScreen.DifficultyPopup)));
        }
    }

    [Fact]
    public void LocalPlayerTwoWaitsAndEditsTheProfileFromTheWaitingScreen()
    {
        // The argument 1 makes this device player 1, as the PlayerInfo id below confirms.
        using (App app = App.Linked(1))
        {
            // Two players with NetworkState Done show the waiting screen instead of the main menu,
            // with the linked name Ann.
            const string Waiting = "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":2,\"NetworkState\":\"Done\"";
            State(app, Waiting);
            Shows(app, "0 - Screen: WaitingScreen(Clone)");
            Assert.DoesNotContain("MainMenu(Clone)", app.Show());
            Assert.Contains("PlayerName  \"Ann\"", app.Show());

            // Editing from the waiting screen sets GameManager's EditingProfile while the profile
            // screen is open.
            app.Do("tap EditProfileButton");
            Shows(app, "0 - Screen: EditProfile(Clone)");
            Assert.True(GameManager.Instance.EditingProfile);
            app.Do("type NameField Bea");
            // OK sends the edited name Bea for player 1.
            PlayLinkMessagePlayerInfo info = Answer<PlayLinkMessagePlayerInfo>(app, "OkButton", PlayLinkMessageType.PlayerInfo);
            Assert.Equal(1, info.PlayerId);
            Assert.Equal("Bea", info.PlayerName);

            // The next waiting state shows the new name, and the profile screen is gone.
            State(app, Waiting);
            Shows(app, "PlayerName  \"Bea\"");
            Assert.DoesNotContain("EditProfile(Clone)", app.Show());
        }
    }

    [Fact]
    public void HudFollowsThePlayerInfoOfTheLocalPlayer()
    {
        using (App app = App.Linked())
        {
            // Online the console's copy of this device's own player is applied.
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1,\"NetworkState\":\"Remote\"");
            Shows(app, "Name  \"Ann\"");
            // A PlayerInfo for player 0 updates this device's hud name, even with avatar index -1.
            app.Send("PlayerInfo {\"PlayerId\":0,\"PlayerName\":\"Ann2\",\"DefaultAvatarIndex\":-1,\"OnlineID\":\"ann\"}");
            Shows(app, "Name  \"Ann2\"");
        }
    }

    [Fact]
    public void UnmappedScreenKeepsTheScreenButStillHandlesThePopup()
    {
        using (App app = App.Linked())
        {
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1");
            Shows(app, "0 - Screen: MainMenu(Clone)");
            // A Campaign generic screen without a panel leaves the main menu up, yet the
            // HotSpotInfo popup in the same state still opens.
            Generic(app, "Campaign", "", ",\"Popup\":\"HotSpotInfo\"");
            Shows(app, "2 - Popup: HotSpotInfo(Clone)");
            Assert.Contains("0 - Screen: MainMenu(Clone)", app.Show());
        }
    }

    [Fact]
    public void ExistingScreenIsKeptAndAScreenBeingCreatedIsNotShownTwice()
    {
        using (App app = App.Linked())
        {
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1");
            Shows(app, "0 - Screen: MainMenu(Clone)");
            MainMenuScreen menu = ScreenManager.Instance.GetScreen<MainMenuScreen>(EScreen.MainMenu);
            // Resending the same state keeps the same MainMenuScreen instance instead of creating
            // another.
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1");
            Assert.Same(menu, ScreenManager.Instance.GetScreen<MainMenuScreen>(EScreen.MainMenu));

            // The difficulty popup is created a second after it is asked for; a repeat meanwhile is skipped.
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1,\"Popup\":\"Difficulty\"");
            State(app, "\"Screen\":\"MainMenu\",\"PanelTypeName\":\"\",\"PlayerCount\":1,\"Popup\":\"Difficulty\"");
            Shows(app, "DifficultyPopup(Clone)");
            // After 1.5, past the one-second creation delay, only one popup is on the layer.
            app.Do("wait 1.5");
            Assert.Single(ScreenManager.Instance.GetAllScreenFromLayer(EScreenLayers.Popup));
        }
    }
}
