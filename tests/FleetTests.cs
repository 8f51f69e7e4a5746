/*
 * Exercises the fleet selection screen from both sides of the link. Send feeds it console
 * messages, Do performs taps and drags, Show returns a text dump of the screen, and Sent and
 * Received expose what the app sent back. Each test first opens the screen with Opened or
 * OpenedVs, which can pass earlier messages before the GameState that shows it. Fleet builds the
 * console's FleetSelection message, and Pick taps a control and captures the resulting
 * UpdateFleetSelection. Page adds the console's echo, so the next page starts from the fleet just
 * chosen, and Image pulls the current fleet image name out of the dump.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using I2.Loc;
using Xunit;

public class FleetTests
{
    /// <summary>
    /// Shared string fields the GameState needs; OpenedVs appends them after the fleet-specific
    /// fields.
    /// </summary>
    const string Strings = App.GameStateStrings;
    /// <summary>Boots with a saved profile, links as player 0, then (after what comes before) opens the fleet selection.</summary>
    static App Opened(params string[] before) { return OpenedVs("VsPlayer", before); }

    /// <summary>
    /// vsMode fills the GameState's VsMode field; the tests use VsPlayer and Cpu, and the skin kept
    /// on a console fleet change differs between them (compare the Cpu and player tests below).
    /// </summary>
    static App OpenedVs(string vsMode, params string[] before)
    {
        App app = App.Linked();
        // These messages go out before the GameState, so a FleetSelection among them, such as
        // Fleet(0, 1), is already in place when the screen opens.
        foreach (string message in before)
            app.Send(message);
        // Outside ship placement, so a ready status change counts as a fleet confirmation.
        app.Send("GameState {\"Screen\":\"SelectFleet\",\"NetworkState\":\"OfflineSinglePlayer\",\"GameMode\":\"ClashAtSea\",\"VsMode\":\"" + vsMode + "\",\"TurnState\":\"ReadyToFire\"," + Strings + "}");
        // The screen may appear only after some frames, so RunUntil polls the dump until the
        // FleetSelection clone shows; if it never does, the test stops here.
        Assert.True(app.RunUntil(() => app.Show().Contains("FleetSelection(Clone)")));
        return app;
    }

    /// <summary>
    /// more is inserted verbatim before the closing brace and must begin with a comma; Fleet(2, 1)
    /// yields FleetSelection {"PlayerId":0,"FleetIndex":2,"SkinIndex":1}.
    /// </summary>
    static string Fleet(int fleet, int skin, string more = "")
    {
        return "FleetSelection {\"PlayerId\":0,\"FleetIndex\":" + fleet + ",\"SkinIndex\":" + skin + more + "}";
    }

    /// <summary>Taps and returns the fleet selection the app sends for it.</summary>
    static PlayLinkMessageFleetSelection Pick(App app, string name)
    {
        // Clearing first leaves only the messages this tap causes for Received to find.
        app.Sent.Clear();
        app.Do("tap " + name);
        return app.Received<PlayLinkMessageFleetSelection>(PlayLinkMessageType.UpdateFleetSelection);
    }

    /// <summary>Taps an arrow and, as the console does, echoes the fleet chosen (not the Random slot); returns the fleet index sent.</summary>
    static int Page(App app, bool right, bool expectRandom = false)
    {
        PlayLinkMessageFleetSelection sent = Pick(app, right ? "RightArrow" : "LeftArrow");
        Assert.Equal(expectRandom, sent.IsRandom);
        // A Random pick is not echoed; in the random tests the console answers it with Fleet(-1,
        // 0), which starts the cycling instead.
        if (!expectRandom)
            app.Send(Fleet(sent.FleetIndex, sent.SkinIndex));
        // A Random pick still carries the index of the fleet the menu left, so Page returns that
        // index for it as well.
        return sent.FleetIndex;
    }

    /// <summary>
    /// Builds the dump line for a fleet's name: the label, two spaces, and the quoted translation;
    /// Name("Orc") looks up the term Menu_SelectFleet_Fleet_Orc.
    /// </summary>
    static string Name(string fleet) { return "FleetName  \"" + LocalizationManager.GetTranslation("Menu_SelectFleet_Fleet_" + fleet) + "\""; }

    static string Image(App app)
    {
        // For the dump line FleetImage  [image Tech_Skin1_FleetSelectionTexture], the group
        // captures Tech_Skin1_FleetSelectionTexture; the method returns null when no image line is
        // present.
        Match match = Regex.Match(app.Show(), "FleetImage  \\[image (\\S+)\\]");
        return match.Success ? match.Groups[1].Value : null;
    }

    [Fact]
    public void PagingAndSkinsSendTheSelectionAndALockedSkinCannotBeConfirmed()
    {
        using (App app = Opened())
        {
            string show = app.Show();
            Assert.Contains(Name("Classic"), show);
            Assert.Contains("FleetImage  [image Classic_Skin0_FleetSelectionTexture]", show);

            // Paging right from the starting Classic fleet (index 0) selects fleet 1, whose name
            // is Orc.
            Assert.Equal(1, Page(app, true));
            Assert.Contains(Name("Orc"), app.Show());

            // A skin tap alone sends the current fleet together with the tapped skin index.
            PlayLinkMessageFleetSelection skin = Pick(app, "Skin1");
            Assert.Equal(1, skin.FleetIndex);
            Assert.Equal(1, skin.SkinIndex);

            // Entries 1 to 3 lock the skins: the third skin is locked.
            app.Send("MenuLockState {\"Screen\":\"SelectFleet\",\"Count\":4,\"MenuElements\":[false,false,false,true]}");
            // After the lock state, the echoed selection redraws the skins with the lock icon
            // shown.
            app.Send(Fleet(1, 1));
            Assert.Contains("Lock  [image Skin_Lock]", app.Show());
            Assert.Equal(2, Pick(app, "Skin2").SkinIndex);
            // Echoing skin 2 with an unlock requirement shows the reward text and leaves the
            // confirm slider at 0 and not interactable, so the drag below must send no
            // MenuSelection.
            app.Send(Fleet(1, 2, ",\"SkinUnlockRequirement\":\"Ralrelia\""));
            show = app.Show();
            Assert.Contains("RewardText  \"" + LocalizationManager.GetTermTranslation("RewardsScreen_Unlocked_HGC") + "\"", show);
            Assert.Contains("ConfirmSlider  [slider 0, not interactable]", show);
            app.Do("drag ConfirmSlider SliderEnd");
            Assert.Null(app.Received(PlayLinkMessageType.MenuSelection));

            // A fleet change starts on the new fleet's first skin.
            Assert.Equal(0, Pick(app, "LeftArrow").SkinIndex);
        }
    }

    [Fact]
    public void ConsoleSelectionShowsFleetSkinAndStats()
    {
        // Against the CPU, both the console's fleet and its skin are applied: fleet 2 shows as
        // Tech with Skin1 toggled on.
        using (App app = OpenedVs("Cpu"))
        {
            app.Send(Fleet(2, 1, ",\"RateOfFire\":7,\"Power\":5,\"Accuracy\":3"));
            string show = app.Show();
            Assert.Contains(Name("Tech"), show);
            Assert.Contains("FleetImage  [image Tech_Skin1_FleetSelectionTexture]", show);
            Assert.Matches("Skin1  \\[toggle on\\]", show);
            // Each bar width is the sent value over ten: RateOfFire 7 gives 0.7, Power 5 gives
            // 0.5, and Accuracy 3 gives 0.3. The pattern \S+\s+ lets one token without spaces sit
            // between the label and its Bar.
            Assert.Matches("RateOfFire  \\S+\\s+Bar  \\[width 0.7\\]", show);
            Assert.Matches("Power  \\S+\\s+Bar  \\[width 0.5\\]", show);
            Assert.Matches("Accuracy  \\S+\\s+Bar  \\[width 0.3\\]", show);

            // A fleet change onto a locked skin shows that skin's unlock requirement.
            app.Send("MenuLockState {\"Screen\":\"SelectFleet\",\"Count\":4,\"MenuElements\":[false,false,false,true]}");
            app.Send(Fleet(3, 2, ",\"SkinUnlockRequirement\":\"Ralrelia\""));
            Assert.Contains("RewardText  \"" + LocalizationManager.GetTermTranslation("RewardsScreen_Unlocked_HGC") + "\"", app.Show());
        }
    }

    [Fact]
    public void RandomFleetCyclesUntilTheConsoleSendsTheResult()
    {
        using (App app = Opened())
        {
            // From fleet 0, one page right selects Orc (1); the next page lands on the Random
            // slot, which reports fleet 1 with IsRandom set and is not echoed.
            Assert.Equal(1, Page(app, true));
            Assert.Equal(1, Page(app, true, expectRandom: true));
            // FleetIndex -1 from the console starts the random cycle, during which the images
            // shown are named RandomFleet_ followed by a fleet name.
            app.Send(Fleet(-1, 0));
            // Image returns null until an image line exists, hence the empty-string fallback
            // before StartsWith.
            Assert.True(app.RunUntil(() => (Image(app) ?? "").StartsWith("RandomFleet_", StringComparison.Ordinal)));
            string show = app.Show();
            // Both Cancel and Back are expected to be disabled while the cycle runs.
            Assert.Contains("CancelButton  [button, not interactable]", show);
            Assert.Contains("BackButton  [button, not interactable]", show);

            // The console's final pick, fleet 3 (Pirate), ends the cycle; half a second later that
            // fleet is drawn on skin 0 and both buttons work again.
            app.Send(Fleet(3, 0));
            app.Do("wait 0.5");
            show = app.Show();
            Assert.Contains(Name("Pirate"), show);
            Assert.Contains("FleetImage  [image Pirate_Skin0_FleetSelectionTexture]", show);
            Assert.Contains("BackButton  [button]", show);
            Assert.Contains("CancelButton  [button]", show);
        }
    }

    [Fact]
    public void ConfirmSendsTheSkinCancelUndoesItAndBothReadyLocksCancel()
    {
        using (App app = Opened(Fleet(0, 1)))
        {
            app.Do("drag ConfirmSlider SliderEnd");
            // Confirming sends a MenuSelection for SelectFleet whose MenuIndex is the chosen skin
            // (1 here), and it disables the arrows.
            PlayLinkMessageMenuSelection selection = app.Received<PlayLinkMessageMenuSelection>(PlayLinkMessageType.MenuSelection);
            Assert.Equal(GameScreen.SelectFleet, selection.ScreenType);
            Assert.Equal(1, selection.MenuIndex);
            Assert.Contains("RightArrow  [button, not interactable]", app.Show());

            app.Do("tap CancelButton");
            // Cancel undoes the confirmation with an UpdateShipPosition of type Cancel for player
            // 0, and the arrows become usable again.
            PlayLinkMessageShipPosition cancel = app.Received<PlayLinkMessageShipPosition>(PlayLinkMessageType.UpdateShipPosition);
            Assert.Equal(EShipType.Cancel, cancel.Type);
            Assert.Equal(0, cancel.PlayerId);
            Assert.Contains("RightArrow  [button]", app.Show());
            app.Do("tap BackButton");
            // Back is sent on as the Action2 input.
            Assert.Equal(InControl.InputControlType.Action2, app.Received<PlayLinkMessageInput>(PlayLinkMessageType.Input).InputType);

            app.Do("drag ConfirmSlider SliderEnd");
            // With this player confirmed again, player 1 reporting ready marks the other player's
            // fleet as confirmed, and Cancel is then locked.
            app.Send("ReadyStatusChange {\"Id\":1,\"Ready\":true}");
            Assert.True(GameManager.Instance.OtherPlayer.HasConfirmedFleet.Value);
            Assert.Contains("CancelButton  [button, not interactable]", app.Show());
        }
    }

    [Fact]
    public void MenuPassesThroughTheRandomSlotAndWrapsAtBothEnds()
    {
        // Entering on fleet 2 puts the menu on slot 3, just right of the Random slot.
        using (App app = Opened(Fleet(2, 0)))
        {
            // The pages below trace the order fleets 0, 1, Random, 2, 3, wrapping from 0 to 3
            // going left and from 3 to 0 going right. Left from fleet 2 hits Random, which still
            // reports 2.
            Assert.Equal(2, Page(app, false, expectRandom: true));
            string show = app.Show();
            Assert.Contains("FleetName  \"" + LocalizationManager.GetTermTranslation("Menu_SelectFleet_RandomFleet") + "\"", show);
            // The Random slot shows its own name and no skin panel.
            Assert.DoesNotContain("SkinPanel", show);
            Assert.Equal(1, Page(app, false));
            Assert.Equal(0, Page(app, false));
            // Left from fleet 0 wraps to fleet 3.
            Assert.Equal(3, Page(app, false));
            // Right from fleet 3 wraps back to fleet 0.
            Assert.Equal(0, Page(app, true));
            Assert.Equal(1, Page(app, true));
            Assert.Equal(1, Page(app, true, expectRandom: true));
            // Stepping back to the fleet it came from redraws that fleet at once.
            Assert.Equal(1, Pick(app, "LeftArrow").FleetIndex);
            Assert.Contains(Name("Orc"), app.Show());
            // Right from Orc returns to Random, and one more page reaches fleet 2.
            Assert.Equal(1, Page(app, true, expectRandom: true));
            Assert.Equal(2, Page(app, true));
        }
    }

    [Fact]
    public void RandomCycleLeavesOutThePirateFleetWhileItIsLocked()
    {
        using (App app = Opened())
        {
            // Runs the cycle twice, first with the single lock entry false and then true; each
            // round ends with a console pick before the next begins.
            foreach (bool unlocked in new[] { false, true })
            {
                app.Send("MenuLockState {\"Screen\":\"SelectFleet\",\"Count\":1,\"MenuElements\":[" + (unlocked ? "true" : "false") + "]}");
                app.Send(Fleet(-1, 0));
                HashSet<string> seen = new HashSet<string>();
                // The predicate records each image and returns false, so RunUntil runs for its
                // whole limit (the 1f argument), and seen collects every image shown in that span,
                // null included.
                app.RunUntil(() => { seen.Add(Image(app)); return false; }, 1f);
                Assert.Contains("RandomFleet_Tech", seen);
                // Tech appears in both rounds, and Pirate appears only in the round where the
                // entry is true.
                Assert.Equal(unlocked, seen.Contains("RandomFleet_Pirate"));
                app.Send(Fleet(unlocked ? 1 : 2, 0));
            }
        }
    }

    [Fact]
    public void ASwipeFromTheSwipeAreaPagesAndAShortOrOutsideOneDoesNot()
    {
        using (App app = Opened())
        {
            app.Sent.Clear();
            // Neither a drag from the swipe area onto the fleet name nor one that starts on Skin0
            // should page.
            app.Do("drag SwipeArea FleetName");
            app.Do("drag Skin0 RightArrow");
            Assert.DoesNotContain(app.Sent, m => m.Type == PlayLinkMessageType.UpdateFleetSelection);

            // A drag from the swipe area to the right arrow pages right like the arrow does,
            // sending fleet 1.
            app.Do("drag SwipeArea RightArrow");
            Assert.Equal(1, app.Received<PlayLinkMessageFleetSelection>(PlayLinkMessageType.UpdateFleetSelection).FleetIndex);
            app.Send(Fleet(1, 0));
            // Clearing after the echo lets Received find the left swipe's message (fleet 0) rather
            // than the earlier one.
            app.Sent.Clear();
            app.Do("drag SwipeArea LeftArrow");
            Assert.Equal(0, app.Received<PlayLinkMessageFleetSelection>(PlayLinkMessageType.UpdateFleetSelection).FleetIndex);
        }
    }

    [Fact]
    public void AgainstAPlayerAFleetChangeFromTheConsoleResetsTheSkin()
    {
        using (App app = Opened())
        {
            // Against a player, the console's fleet 2 with skin 1 is shown as Tech on skin 0,
            // because a fleet change resets the skin, unlike the Cpu case above.
            app.Send(Fleet(2, 1));
            string show = app.Show();
            Assert.Contains(Name("Tech"), show);
            Assert.Contains("FleetImage  [image Tech_Skin0_FleetSelectionTexture]", show);
            Assert.Matches("Skin0  \\[toggle on\\]", show);
        }
    }

    [Fact]
    public void FleetSelectionForAnInvalidPlayerIsIgnored()
    {
        using (App app = Opened())
        {
            // App.Logged returns the log written while the action runs; a message for player -1
            // should only produce the invalid-ID line.
            string log = App.Logged(() => app.Send("FleetSelection {\"PlayerId\":-1,\"FleetIndex\":2,\"SkinIndex\":1,\"RateOfFire\":7,\"Power\":5,\"Accuracy\":3}"));
            Assert.Contains("Invalid player ID: -1", log);
            string show = app.Show();
            // Nothing from the rejected message is applied: the fleet stays Classic and no stat
            // bars are drawn.
            Assert.Contains(Name("Classic"), show);
            Assert.DoesNotContain("[width", show);

            // A valid message afterwards is still handled.
            app.Send(Fleet(1, 0));
            Assert.Contains(Name("Orc"), app.Show());
        }
    }
}
