/*
 * Shows online leaderboard rows, requesting the data from PlayLink when the screen starts and
 * rebuilding every row each time an OnLeaderboardUpdate event arrives. The three Change*View
 * methods do not change the view themselves. Each sends an input to the PlayLink peer and sets
 * ChangingView, and the next update that comes back uses that flag to select the first new row.
 * Otherwise the update reselects LastSelected one frame later. SpawnTrigger is true while the
 * screen itself is switching toggles on, so ToggleValueChanged does not send those selections back
 * as if the user had made them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using ToolkitUI.Types;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeaderboardsScreen : MenuScreen
{
    private const string CLASH_TYPE_NAME = "Menu_Vs_Local_GameSetup_Mode_ClashAtSea";
    private const string CLASSIC_TYPE_NAME = "Menu_Vs_Local_GameSetup_Mode_Classic";
    private const string OVERALL_FILTER_NAME = "Menu_Leaderboards_Overall";
    private const string FRIEND_FILTER_NAME = "Menu_Leaderboards_Friends";
    private const string ELOSCORE_TYPE_NAME = "Menu_Leaderboards_EloScore";
    private const string NBPLAYED_TYPE_NAME = "Menu_Leaderboards_NumGames";
    private const string SHIPDESTROYED_TYPE_NAME = "Menu_Leaderboards_NumShipsDestroyed";
    private const string NBWINS_TYPE_NAME = "Menu_Leaderboards_NumWins";

    public override GameScreen ScreenType { get; } = GameScreen.Generic;
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.Leaderboards;

    /// <summary>
    /// Every row is a copy of this prefab. It must carry a Toggle component, because rows are
    /// fetched with GetComponent&lt;Toggle&gt; and no null check is made.
    /// </summary>
    public LeaderboardRow LeaderboardRowPrefab;

    public TextMeshProUGUI GameModeName;
    public TextMeshProUGUI FilterName;
    public TextMeshProUGUI TypeName;

    public RectTransform RowParent;
    public ToggleGroup RowToggleGroup;

    /// <summary>
    /// While this is true, toggles that turn on send no MenuSelection message. It is only true
    /// during code-driven selection.
    /// </summary>
    private bool SpawnTrigger;

    /// <summary>
    /// This is set by the view-change buttons and read and cleared by the next OnLeaderboardUpdate,
    /// so it affects one update only.
    /// </summary>
    private bool ChangingView;

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);
        GameModeName.text = LocalizationManager.GetTermTranslation(CLASH_TYPE_NAME);
        FilterName.text = LocalizationManager.GetTermTranslation(OVERALL_FILTER_NAME);
        TypeName.text = LocalizationManager.GetTermTranslation(ELOSCORE_TYPE_NAME);
        // Registered here and removed in OnDestroy. Without the removal, the event manager would
        // keep calling into a destroyed screen.
        EventManager.Instance.AddListener<PlayLinkMessageLeaderboardEntries>(EGlobalEvent.OnLeaderboardUpdate, OnLeaderboardUpdate);
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.RequestData, new PlayLinkMessageRequestData()
        {
            DataType = EDataRequestType.Leaderboards
        });
        // Clears whatever rows are already under RowParent before any data arrives.
        CleanRows();
    }

    private void OnDestroy()
    {
        EventManager.Instance.RemoveListener<PlayLinkMessageLeaderboardEntries>(EGlobalEvent.OnLeaderboardUpdate, OnLeaderboardUpdate);
    }

    /// <summary>
    /// Action3 asks for a game mode change. The labels update only when the resulting leaderboard
    /// message arrives.
    /// </summary>
    public void ChangeGameModeView()
    {
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, new PlayLinkMessageInput
        {
            InputType = InControl.InputControlType.Action3
        });
        ChangingView = true;
    }

    public void ChangeFilterView()
    {
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, new PlayLinkMessageInput
        {
            InputType = InControl.InputControlType.Action4
        });
        ChangingView = true;
    }

    public void ChangeTypeView()
    {
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, new PlayLinkMessageInput
        {
            InputType = InControl.InputControlType.LeftTrigger
        });
        ChangingView = true;
    }

    void CleanRows()
    {
        // Destroy is deferred to the end of the frame, so these children are still counted by
        // childCount until then.
        foreach (Transform item in RowParent)
        {
            Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// This is the index of the row whose toggle changed most recently, whether it turned on or
    /// off. It starts at 0, so the first row is the default reselection.
    /// </summary>
    int LastSelected;

    void OnLeaderboardUpdate(PlayLinkMessageLeaderboardEntries message)
    {
        // Raised before any rows are built so that selections made during the rebuild are not
        // echoed back.
        SpawnTrigger = true;
        CleanRows();

        int indexer = 0;
        foreach (var item in message.Entries)
        {
            LeaderboardRow row = Instantiate<LeaderboardRow>(LeaderboardRowPrefab, RowParent);
            row.Rank.text = item.Rank.ToString();
            row.Name.text = item.PlayerName;
            row.Value.text = item.Value;
            // The loop counter is copied into a fresh local so that each lambda captures its own
            // row index rather than the final count.
            int i = indexer;
            Toggle toggle = row.GetComponent<Toggle>();
            toggle.group = RowToggleGroup;
            toggle.onValueChanged.AddListener((bool isOn) => {
                ToggleValueChanged(isOn, i);
            });
            indexer++;
        }

        // After a view change the first new row is selected. Rows destroyed by CleanRows are still
        // children until the end of the frame, so the new rows start after them.
        if (ChangingView && message.Entries.Count > 0 && RowParent.childCount >= message.Entries.Count)
        {
            // For example, with 5 old rows pending destruction and 10 new entries, childCount is
            // 15 and GetChild(5) is the first new row. SpawnTrigger is still true at this point,
            // so no MenuSelection is sent.
            RowParent.GetChild(RowParent.childCount - message.Entries.Count).GetComponent<Toggle>().isOn = true;
        }
        else
        {
            // Reselection is deferred by one frame, after the old rows have really gone, so
            // LastSelected indexes the new rows only.
            StartCoroutine(WaitForSpawnToSelect());
        }

        SpawnTrigger = false;
        ChangingView = false;

        // If a filter, type or mode value has no case here, its label keeps the previous text.
        switch (message.Filter)
        {
            case LeaderboardFilter.Overall:
                FilterName.text = LocalizationManager.GetTermTranslation(OVERALL_FILTER_NAME);
                break;
            case LeaderboardFilter.Friend:
                FilterName.text = LocalizationManager.GetTermTranslation(FRIEND_FILTER_NAME);
                break;
        }
        switch (message.Type)
        {
            case LeaderboardType.EloScore:
                TypeName.text = LocalizationManager.GetTermTranslation(ELOSCORE_TYPE_NAME);
                break;
            case LeaderboardType.NumberOfGamesPlayed:
                TypeName.text = LocalizationManager.GetTermTranslation(NBPLAYED_TYPE_NAME);
                break;
            case LeaderboardType.NumberOfShipsDestroyed:
                TypeName.text = LocalizationManager.GetTermTranslation(SHIPDESTROYED_TYPE_NAME);
                break;
            case LeaderboardType.NumberOfWins:
                TypeName.text = LocalizationManager.GetTermTranslation(NBWINS_TYPE_NAME);
                break;
        }
        switch (message.GameMode)
        {
            case EGameMode.ClashAtSea:
                GameModeName.text = LocalizationManager.GetTermTranslation(CLASH_TYPE_NAME);
                break;
            case EGameMode.Classic:
                GameModeName.text = LocalizationManager.GetTermTranslation(CLASSIC_TYPE_NAME);
                break;
        }
    }

    IEnumerator WaitForSpawnToSelect()
    {
        yield return null;
        SpawnTrigger = true;
        if (LastSelected >= 0 && LastSelected < RowParent.childCount)
            RowParent.GetChild(LastSelected).GetComponent<Toggle>().isOn = true;
        SpawnTrigger = false;
    }

    void ToggleValueChanged(bool isOn, int index)
    {
        LastSelected = index;
        // Off events and code-driven selections are not forwarded. Only a user turning a row on
        // sends its index.
        if (isOn && !SpawnTrigger)
        {
            PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection
            {
                ScreenType = GameScreen.Generic,
                GenericScreenType = GameGenericScreen.Leaderboards,
                PanelTypeName = "LeaderboardPanel",
                MenuIndex = index
            });
        }
    }

    public void OnViewProfile()
    {
        // childCount still includes rows pending destruction, so this check only rules out a list
        // that never had rows.
        if (RowParent.childCount > 0)
            PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.Input, new PlayLinkMessageInput
            {
                InputType = InControl.InputControlType.Options
            });
    }
}
