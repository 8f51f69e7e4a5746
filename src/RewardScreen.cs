/*
 * Lists rewards as toggles, marks locked ones, and shows the selected reward's picture, name, lock
 * and unlock source. Lock state comes from GameManager.UnlockedRewards at init and from
 * OnRewardInfoReceived later. In both cases, animator layer 1 gets weight 1 when locked and 0 when
 * unlocked. Toggles, UnlockNameLocKeys and the unlock flags must line up by index.
 */
using System.Linq;
using TMPro;
using ToolkitAudio;
using ToolkitEvent;
using UnityEngine;
using UnityEngine.UI;

public class RewardScreen : MenuScreen
{
    private const string UNLOCKED_BY_HGC = "RewardsScreen_Unlocked_HGC";
    private const string UNLOCKED_BY_UPLAY = "RewardsScreen_Unlocked_Uplay";

    public TextMeshProUGUI RewardName;
    public TextMeshProUGUI UnlockWayName;
    public Image SelectedRewardImage;
    public GameObject SelectionLock;
    public GameObject HGCLogo;
    public GameObject VallaraLogo;

    public Toggle[] Toggles;
    public ToggleGroup ToggleGroup;

    public string[] UnlockNameLocKeys;

    public override GameScreen ScreenType => GameScreen.Generic;
    public override GameGenericScreen GenericScreenType => GameGenericScreen.Rewards;

    protected override void OnInit(object aParameter)
    {
        base.OnInit(aParameter);

        EventManager.Instance.AddListener<PlayLinkMessageUnlockedRewards>(EGlobalEvent.OnRewardInfoReceived, OnRewardInfoReceived);

        if (GameManager.Instance.UnlockedRewards != null)
        {
            for (int i = 0; i < Toggles.Length; i++)
            {
                Toggles[i].animator.SetLayerWeight(1, GameManager.Instance.UnlockedRewards[i] ? 0 : 1);
            }
        }
        else
        {
            // Without unlock data, every toggle is drawn as locked.
            foreach (var toggle in Toggles)
            {
                toggle.animator.SetLayerWeight(1, 1);
            }
        }

        Toggles[0].isOn = true;
        UpdateVisual(0);
    }

    private void OnDestroy()
    {
        EventManager.Instance.RemoveListener<PlayLinkMessageUnlockedRewards>(EGlobalEvent.OnRewardInfoReceived, OnRewardInfoReceived);
    }

    public void OnRewardSelect(bool selected)
    {
        if (selected)
        {
            SoundManager.Instance.Play("General_UI_Sfx_Select_Valid");
            // The index is the sibling position of the first active toggle, so hierarchy order
            // must match reward order. The same index goes to OnPanelClicked under "RewardsPanel".
            int index = ToggleGroup.ActiveToggles().First().transform.GetSiblingIndex();
            OnPanelClicked("RewardsPanel", index);

            UpdateVisual(index);
        }
    }

    private void UpdateVisual(int index)
    {
        // Indices 0 to 5 show VallaraLogo with one unlock text, and every other index shows
        // HGCLogo with the other. The picture comes from the first Image on the active toggle or
        // its children.
        if (index >= 0 && index <= 5)
        {
            HGCLogo.SetActive(false);
            VallaraLogo.SetActive(true);
            UnlockWayName.text = I2.Loc.LocalizationManager.GetTermTranslation(UNLOCKED_BY_UPLAY);
        }
        else
        {
            HGCLogo.SetActive(true);
            VallaraLogo.SetActive(false);
            UnlockWayName.text = I2.Loc.LocalizationManager.GetTermTranslation(UNLOCKED_BY_HGC);
        }
        SelectedRewardImage.sprite = ToggleGroup.ActiveToggles().First().GetComponentInChildren<Image>().sprite;
        if (GameManager.Instance.UnlockedRewards != null)
        {
            SelectionLock.SetActive(!GameManager.Instance.UnlockedRewards[index]);
        }
        else
        {
            SelectionLock.SetActive(true);
        }
        RewardName.text = I2.Loc.LocalizationManager.GetTermTranslation(UnlockNameLocKeys[index]);
    }

    private void OnRewardInfoReceived(PlayLinkMessageUnlockedRewards message)
    {
        // Only the lock layers change here; the open selection's lock and text wait for the next
        // UpdateVisual.
        for (int i = 0; i < Toggles.Length; i++)
        {
            Toggles[i].animator.SetLayerWeight(1, message.Unlocks[i] ? 0 : 1);
        }
    }
}
