/*
 * Tests startup: walking the title screen forward and back into the exit popup until quitting is
 * requested, and the manager load stopping with an error when Dependency attributes form a loop.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using Core;
using UnityEngine;
using Xunit;

/// <summary>
/// Three components whose Dependency attributes form the loop A to B to C to A.
/// </summary>
[Dependency(typeof(LoopB))] public class LoopA : MonoBehaviour { }
[Dependency(typeof(LoopC))] public class LoopB : MonoBehaviour { }
[Dependency(typeof(LoopA))] public class LoopC : MonoBehaviour { }

public class StartTests
{
    [Fact]
    public void TitleStatesAndQuitPopup()
    {
        using (App app = new App())
        {
            Assert.Contains("screens on top: 0 - Screen: Title(Clone)", app.Show());
            Assert.Contains("StartButton", app.Show());
            app.Do("tap StartButton");
            Assert.Contains("SearchButton", app.Show());
            // A second back from the title opens the exit popup, not another screen.
            app.Do("back");
            Assert.Contains("StartButton", app.Show());
            app.Do("back");
            string popup = app.Show();
            Assert.Contains("GenericPopup(Clone)", popup);
            Assert.Contains(I2.Loc.LocalizationManager.GetTermTranslation("Popup_Exit_App_Title"), popup);
            app.Do("tap YesButton");
            Assert.True(app.RunUntil(() => EngineLoop.QuitRequested));
        }
    }

    [Fact]
    public void ManagersDependingOnEachOtherInALoopStopTheLoad()
    {
        // Starts from a reset engine loop and manager set.
        EngineLoop.Reset();
        App.ResetManagers();
        Managers managers = new GameObject("Managers").AddComponent<Managers>();
        // Reflection puts the three looping components into the private prefab list that Load
        // reads.
        typeof(Managers).GetField("m_ManagerPrefabs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(managers,
            new[] { new GameObject("LoopA").AddComponent<LoopA>().gameObject, new GameObject("LoopB").AddComponent<LoopB>().gameObject, new GameObject("LoopC").AddComponent<LoopC>().gameObject });
        EngineLoop.RunFor(0.05f);
        // Load runs on another task so that a hang surfaces as the 2000 ms timeout below rather
        // than blocking the test; Record.Exception returns whatever Load throws.
        Task<Exception> load = Task.Run(() => Record.Exception(() => Managers.Load(true)));
        Assert.True(load.Wait(2000), "the load never ends");
        Assert.Contains("depend on each other", load.Result.Message);
        // Reset again so the loop managers stay out of later tests.
        EngineLoop.Reset();
    }
}
