/*
 * Turns a click on this object into a close action. After a delay set in the inspector, it adds an
 * EventTrigger whose PointerClick entry calls OnClick. OnClick can hide the enclosing screen,
 * fires the stored close event, then empties the trigger so later clicks do nothing. The delay
 * coroutine starts in Awake and is stopped in OnDestroy, so no trigger is added to an object being
 * destroyed.
 */
using System.Collections;
using ToolkitUI.ScreenManagement;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class CustomBlocker : MonoBehaviour
{
    private const float CLICK_DELAY = 1f;
    
    [SerializeField]
    private bool m_UseAutoClose = true;
    [SerializeField]
    private float m_ClickDelay = CLICK_DELAY;
    [SerializeField]
    private UnityEvent m_OnCloseEvent;

    private BoxCollider2D mCollider;
    private EventTrigger mEventTrigger;

    public void Awake()
    {
        // WaitForSeconds counts scaled time, so the trigger is not added while Time.timeScale is
        // 0.
        StartCoroutine(DelayedAddTrigger(m_ClickDelay));
    }

    public void ChangeUnityEvent(UnityEvent aEvent)
    {
        m_OnCloseEvent = aEvent;
    }

    public void OnClick(PointerEventData aEventData)
    {
        // Hiding needs both the flag and ready managers; the close event below runs either way.
        if (m_UseAutoClose && Core.Managers.IsReady())
        {
            BaseScreen screen = GetComponentInParent<BaseScreen>();
            if (screen)
            {
                Core.Managers.Get<ScreenManager>().Hide(screen.ScreenId);
            }
        }

        // A null event, for example one set through ChangeUnityEvent, is simply skipped.
        if (m_OnCloseEvent != null)
        {
            m_OnCloseEvent.Invoke();
        }
        // Entries are cleared but the EventTrigger component stays, so each blocker handles one
        // click.
        RemoveTrigger();
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        RemoveTrigger();
    }

    private IEnumerator DelayedAddTrigger(float aDelay)
    {
        yield return new WaitForSeconds(aDelay);

        AddTrigger();
    }

    private void AddTrigger()
    {
        mEventTrigger = gameObject.AddComponent<EventTrigger>();

        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = EventTriggerType.PointerClick;
        entry.callback.AddListener((aData) => { OnClick((PointerEventData)aData); });

        mEventTrigger.triggers.Add(entry);
    }

    private void RemoveTrigger()
    {
        if (mEventTrigger == null)
        {
            return;
        }

        while (mEventTrigger.triggers.Count > 0)
        {
            EventTrigger.Entry entry = mEventTrigger.triggers[0];
            entry.callback.RemoveAllListeners();
            mEventTrigger.triggers.Remove(entry);
        }
    }
}
