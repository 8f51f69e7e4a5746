using I2.Loc;
using System.Globalization;
using ToolkitAudio;
using ToolkitEvent;
using TMPro;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displayed the Statistic Screen
/// </summary>
[AddComponentMenu(" Modding / UI / Menu / Statistics Screen")]
public class StatisticsScreen : MenuScreen
{
    private const string IRRELEVANT_STAT = "Menu_StatsScreen_Irrelevant";

    /// <summary>
    /// The name of the current game mode
    /// </summary>
    public TextMeshProUGUI GameModeName;

    /// <summary>
    /// The number of local game won
    /// </summary>
    public TextMeshProUGUI LocalWonValue;

    /// <summary>
    /// The number of online game won
    /// </summary>
    public TextMeshProUGUI OnlineWonValue;

    /// <summary>
    /// The number of red ressource used
    /// </summary>
    public TextMeshProUGUI RedRessourceUsed;

    /// <summary>
    /// The number of white ressource used
    /// </summary>
    public TextMeshProUGUI WhiteRessourceUsed;

    /// <summary>
    /// The number of ship lost
    /// </summary>
    public TextMeshProUGUI NbShipLost;

    /// <summary>
    /// The number of ship sank
    /// </summary>
    public TextMeshProUGUI NbShipSank;

    /// <summary>
    /// The number of detection
    /// </summary>
    public TextMeshProUGUI NbDetected;

    /// <summary>
    /// The number of miss
    /// </summary>
    public TextMeshProUGUI NbMiss;

    /// <summary>
    /// The number of hit
    /// </summary>
    public TextMeshProUGUI NbHit;

    /// <summary>
    /// The current accuracy 
    /// </summary>
    public TextMeshProUGUI Accuracy;

    /// <summary>
    /// The progression (eg. Eloscore, ...)
    /// </summary>
    public TextMeshProUGUI ProgressionScore;

    /// <summary>
    /// The panel for the most used fleet
    /// </summary>
    public GameObject MostUsedFleetPanel;

    /// <summary>
    /// The name of the most used fleet
    /// </summary>
    public TextMeshProUGUI MostUsedFleetName;

    /// <summary>
    /// The image of the most used fleet
    /// </summary>
    public RawImage MostUsedFleetImage;

    /// <summary>
    /// The image used in case of the random fleet
    /// </summary>
    public Texture2D RandomFleetImage;

    /// <summary>
    /// The fleet map.
    /// </summary>
    public FleetMap FleetMap;

    /// <summary>
    /// The screen type.
    /// </summary>
    public override GameScreen ScreenType { get; } = GameScreen.Generic;

    /// <summary>
    /// The generic screen type.
    /// </summary>
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.Statistics;

    /// <summary>
    /// Change the game mode
    /// </summary>
    /// <param name="isRightArrow"></param>
    public void ChangePage(bool isRightArrow)
    {
        // Right arrow maps to Action2 and left arrow to Action1, so the game mode change is sent
        // as the matching controller input.
        MonoSingleton<SoundManager>.Instance.Play("General_UI_Sfx_Select_Valid");
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.RequestNewGameMode, new PlayLinkMessageInput() { InputType = isRightArrow ? InControl.InputControlType.Action2 : InControl.InputControlType.Action1 });
    }

    /// <summary>
    /// Initialize screen.
    /// </summary>
    /// <param name="aParameter">Initialization parameter.</param>
    protected override void OnInit(object aParameter)
    {
        // The base initialization runs first so the screen is set up before the listener is added
        // and the request is sent.
        base.OnInit(aParameter);

        // The listener is added before the request is sent, so a quick reply is not lost.
        MonoSingleton<EventManager>.Instance.AddListener<PlayLinkMessageStatistics>(EGlobalEvent.OnStatisticsReceived, OnPlayLinkMessageStatisticsReceived);

        //Send get info request so we can get latest statistics
        MonoSingleton<PlayLinkManager>.Instance.SendPlayLinkMessage(PlayLinkMessageType.RequestData, new PlayLinkMessageRequestData() { DataType = EDataRequestType.Statistics });
    }

    private void OnDestroy()
    {
        // This matches the listener added in OnInit, so a destroyed screen does not keep receiving
        // statistics.
        MonoSingleton<EventManager>.Instance.RemoveListener<PlayLinkMessageStatistics>(EGlobalEvent.OnStatisticsReceived, OnPlayLinkMessageStatisticsReceived);
    }


    /// <summary>
    /// Process statistics sent from server
    /// </summary>
    /// <param name="message">Statistic message</param>
    private void OnPlayLinkMessageStatisticsReceived(PlayLinkMessageStatistics message)
    {
        // The server sends a localization key, not display text, so the mode name is translated
        // here.
        GameModeName.text = LocalizationManager.GetTermTranslation(message.CurrentGameModeNameLocKey);
        LocalWonValue.text = ManageIrrelevantStats(message.NbLocalWon);
        OnlineWonValue.text = ManageIrrelevantStats(message.NbOnlineWon);
        RedRessourceUsed.text = ManageIrrelevantStats(message.NbRedSpent);
        WhiteRessourceUsed.text = ManageIrrelevantStats(message.NbWhiteSpent);
        NbShipLost.text = ManageIrrelevantStats(message.NbShipLost);
        NbShipSank.text = ManageIrrelevantStats(message.NbShipDestroyed);
        NbDetected.text = ManageIrrelevantStats(message.NbDetected);
        NbMiss.text = ManageIrrelevantStats(message.NbMissed);
        NbHit.text = ManageIrrelevantStats(message.NbHit);
        // Accuracy is a fraction, so 0.4567 shows as "45.67%". A value of zero or less shows the
        // irrelevant text.
        Accuracy.text = message.Accuracy > 0 ? (message.Accuracy * 100).ToString("0.00", CultureInfo.CurrentCulture) + "%" : LocalizationManager.GetTermTranslation(IRRELEVANT_STAT);
        // Only these keys update ProgressionScore. Any other mode leaves the text from the
        // previous page in place.
        switch (message.CurrentGameModeNameLocKey)
        {
            case "Menu_Vs_Local_GameSetup_Mode_ClashAtSea":
            case "Menu_Vs_Local_GameSetup_Mode_Classic":
                // Elo is shown only when it is positive, so a score of 0 counts as irrelevant.
                ProgressionScore.text = string.Format("{0}: {1}", LocalizationManager.GetTermTranslation("Menu_Leaderboards_EloScore"), message.Score > 0 ? message.Score.ToString() : LocalizationManager.GetTermTranslation(IRRELEVANT_STAT));
                break;
            case "Menu_Play_Campaign":
                // Campaign progress is shown out of a fixed 30. For example, a score of 12 shows
                // as "12/30", and zero is still shown as a number.
                ProgressionScore.text = string.Format("{0}: {1}/{2}", LocalizationManager.GetTermTranslation("Hero_Stat_Progression"), message.Score, 30);
                break;
        }

        // The panel is hidden when the mode has no most used fleet, and its contents are then left
        // unchanged.
        MostUsedFleetPanel.SetActive(message.NeedMostUsedFleet);
        if (message.NeedMostUsedFleet)
        {
            // A negative index means no fleet was recorded, so the random fleet image is used
            // instead.
            if (message.MostUsedFleetIndex >= 0)
            {
                MostUsedFleetName.text = LocalizationManager.GetTermTranslation(FleetMap[(EFleetType)message.MostUsedFleetIndex].FleetNameLocKey);
                // The server's fleet and skin indices are used directly to index the map and the
                // skin array, so they must be within range.
                MostUsedFleetImage.texture = FleetMap[(EFleetType)message.MostUsedFleetIndex].SkinData.FleetSkins[message.MostUsedSkinIndex].FleetSelectionTexture;
            }
            else
            {
                MostUsedFleetName.text = LocalizationManager.GetTermTranslation(IRRELEVANT_STAT);
                MostUsedFleetImage.texture = RandomFleetImage;
            }
        }
    }

    /// <summary>
    /// -1 marks a stat that does not apply to this mode. Zero and other values are shown as
    /// numbers.
    /// </summary>
    private string ManageIrrelevantStats(int value)
    {
        return value != -1 ? value.ToString() : LocalizationManager.GetTermTranslation(IRRELEVANT_STAT);
    }
    /// <summary>
    /// The float overload treats zero or less as irrelevant, which differs from the int rule of -1
    /// only.
    /// </summary>
    private string ManageIrrelevantStats(float value)
    {
        return value > 0 ? value.ToString() : LocalizationManager.GetTermTranslation(IRRELEVANT_STAT);
    }
}
