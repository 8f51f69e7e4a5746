/*
 * Campaign or tutorial mission picker. OnEnable builds one toggle per entry in missionInfos, and
 * OnDisable destroys them all, so the list is rebuilt fresh each time. Choosing a toggle, or
 * receiving a lock-state message, updates currentIndex and then UpdateSelectedMission. That method
 * refreshes the texts, centres the scroll view and sends a preview selection with DoNotSubmit.
 * Dragging the confirm slider to its end commits the current index to GameManager and sends the
 * same selection without DoNotSubmit.
 */
using System;
using System.Collections.Generic;
using GarraRel.UI;
using I2.Loc;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.UI;
using ToolkitUI.Types;

public class MissionSelectionScreen : MenuScreen
{
    private ToggleGroup toggleGroup;
    [SerializeField]
    private MissionInfos missionInfos;
    [SerializeField]
    private GameObject missionTogglePrefab;
    [SerializeField]
    private SmartScrollView scrollView;
    [SerializeField]
    private Transform scrollViewContent;
    [SerializeField]
    private SmartSlider confirmSlider;
    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI descText;
    /// <summary>
    /// Picks "TutorialPanel" instead of "CampaignPanel" as the panel name in every selection
    /// message.
    /// </summary>
    [SerializeField]
    bool tutorial;
    public override GameScreen ScreenType { get; } = GameScreen.Generic;
    public override GameGenericScreen GenericScreenType { get; } = GameGenericScreen.Campaign;

    private List<MissionToggle> missionToggles = new List<MissionToggle>();
    private int currentIndex;

    void Awake()
    {
        // The ToggleGroup must sit on the same GameObject as this screen. The slider handler is
        // added in Awake, which runs once, so re-enabling the screen does not add it again.
        toggleGroup = GetComponent<ToggleGroup>();
        confirmSlider.OnDraggedToCompletion += ConfirmSlider_OnDraggedToCompletion;
    }

    private void OnEnable()
    {
        // For example, three infos produce toggles with Index 0, 1 and 2, shown as "01.", "02."
        // and "03.".
        for (int i = 0; i < missionInfos.Infos.Length; i++)
        {
            MissionToggle createdMissionToggle = Instantiate(missionTogglePrefab, scrollViewContent).GetComponent<MissionToggle>();
            createdMissionToggle.GetComponentInChildren<RawImage>().texture = missionInfos.Infos[i].Icon;
            createdMissionToggle.Index = i;
            toggleGroup.RegisterToggle(createdMissionToggle);
            missionToggles.Add(createdMissionToggle);
            createdMissionToggle.group = toggleGroup;
            createdMissionToggle.onToggleActive += OnToggleActive;
            createdMissionToggle.SetMissionIndexText(i + 1);
        }
        EventManager.Instance.AddListener<PlayLinkMessageMenuLockState>(EGlobalEvent.OnMenuLockState, OnMenuLockStateMessageReceived);
    }

    private void OnDisable()
    {
        // Each toggle is unregistered before being destroyed, and the list is cleared, so the next
        // OnEnable starts with an empty list.
        for (int i = 0; i < missionToggles.Count; i++)
        {
            toggleGroup.UnregisterToggle(missionToggles[i]);
            Destroy(missionToggles[i].gameObject);
        }
        missionToggles.Clear();
        EventManager.Instance.RemoveListener<PlayLinkMessageMenuLockState>(EGlobalEvent.OnMenuLockState, OnMenuLockStateMessageReceived);
    }

    private void UpdateSelectedMission()
    {
        titleText.text = LocalizationManager.GetTranslation(missionInfos.Infos[currentIndex].Title);
        descText.text = LocalizationManager.GetTranslation(missionInfos.Infos[currentIndex].Description);
        // The toggle list and the info array share indexes, so currentIndex must be valid for
        // both.
        scrollView.CenterOnItem(missionToggles[currentIndex].transform as RectTransform);

        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection()
        {
            ScreenType = this.ScreenType,
            GenericScreenType = this.GenericScreenType,
            PanelTypeName = tutorial ? "TutorialPanel" : "CampaignPanel",
            MenuIndex = currentIndex,
            DoNotSubmit = true
        }) ;

        // The slider is disabled on locked missions, so only unlocked missions can be committed.
        confirmSlider.interactable = !missionToggles[currentIndex].Locked;
    }

    private void ConfirmSlider_OnDraggedToCompletion(SmartSlider slider)
    {
        GameManager.Instance.MissionIndex = currentIndex;
        PlayLinkManager.Instance.SendPlayLinkMessage(PlayLinkMessageType.MenuSelection, new PlayLinkMessageMenuSelection()
        {
            ScreenType = this.ScreenType,
            GenericScreenType = this.GenericScreenType,
            PanelTypeName = tutorial ? "TutorialPanel" : "CampaignPanel",
            MenuIndex = currentIndex
        });
        SoundManager.Instance.Play("Battle_Cube_Sfx_ViewToggle");
    }

    private void OnMenuLockStateMessageReceived(PlayLinkMessageMenuLockState message)
    {
        // A true entry means locked, and idx counts the unlocked entries minus one. With [false,
        // false, true, true], idx ends at 1, toggles 2 and 3 lock, and toggle 1 is selected. This
        // holds only when the unlocked entries come first.
        int idx = -1;

        for (int i = 0; i < message.MenuElements.Count; i++)
        {
            if (message.MenuElements[i])
            {
                missionToggles[i].Lock();
            }
            else
            {
                idx++;
            }
        }    //the last mission must always be unlock so I can force the toggle on here

        // Turning the toggle on can also run OnToggleActive through its listener. The next two
        // lines set the index and refresh directly in any case.
        missionToggles[idx].isOn = true;
        currentIndex = idx;
        UpdateSelectedMission();
    }

    /// <summary>
    /// Raised only when a toggle turns on, never when it turns off.
    /// </summary>
    private void OnToggleActive(MissionToggle toggle)
    {
        currentIndex = toggle.Index;
        UpdateSelectedMission();
        SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
    }
}
