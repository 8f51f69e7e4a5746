using UnityEngine;
using Xunit;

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
}
