/*
 * Scroll-view toggle for one mission. It keeps its list index, raises onToggleActive when it turns
 * on, and can be marked locked. Locking sets a flag read by the selection screen and sets animator
 * layer 1 to full weight. Nothing here clears the lock again.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MissionToggle : ScrollViewToggle
{
    private int index;

    private bool isLocked;

    public int Index
    {
        get
        {
            return index;
        }

        set
        {
            index = value;
        }
    }

    public bool Locked { get { return isLocked; } }

    /// <summary>
    /// Invoked without a null check, so a handler must be attached before the toggle can turn on.
    /// </summary>
    public Action<MissionToggle> onToggleActive;
    private TextMeshProUGUI missionNumberText;

    protected override void Awake()
    {
        animator = GetComponent<Animator>();
        onValueChanged.AddListener(OnValueChanged);
        missionNumberText = GetComponentInChildren<TextMeshProUGUI>();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void Lock()
    {
        isLocked = true;
        animator.SetLayerWeight(1, 1);
    }

    private void OnValueChanged(bool active)
    {
        if(active)
        {
            onToggleActive(this);
        }
    }

    public void SetMissionIndexText(int index)
    {
        // Pads single digits with a leading zero and adds a dot. For example, 3 gives "03." and 12
        // gives "12.".
        missionNumberText.text = index < 10 ? "0" + index.ToString() + "." : index.ToString() + ".";
    }
}
