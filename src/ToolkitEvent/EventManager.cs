/*
 * Global event hub on a singleton component that keeps one CustomEvent per EGlobalEvent key,
 * created when the first listener is added. Dispatch runs listeners at once. DispatchAsync hands
 * the parameters to the CustomEvent and queues it, and Update flushes that queue each frame,
 * making repeated passes while the flushes queue more events. When a listener count reaches zero,
 * the key is only put on a pending list. Update cleans and removes those keys after the flushes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Debug = UnityEngine.Debug;

namespace ToolkitEvent
{
    public class EventManager : MonoSingleton<EventManager>
    {
        private readonly Dictionary<EGlobalEvent, CustomEvent> mEvents = new Dictionary<EGlobalEvent, CustomEvent>();
        /// <summary>
        /// Holds events queued by DispatchAsync since the last flush; one CustomEvent can appear
        /// several times if it was dispatched more than once.
        /// </summary>
        private readonly List<EventInfo> mAsyncEvents = new List<EventInfo>();
        /// <summary>
        /// Can hold duplicate keys. It is drained and cleared at the end of every Update.
        /// </summary>
        private readonly List<EGlobalEvent> mEventToDelete = new List<EGlobalEvent>();
        /// <summary>
        /// A reused snapshot buffer: events queued while a pass is flushing go into mAsyncEvents
        /// for the next pass, not into the list being iterated.
        /// </summary>
        private readonly List<EventInfo> mProcessList = new List<EventInfo>();

        public Dictionary<EGlobalEvent, CustomEvent> Events
        {
            get
            {
                return mEvents;
            }
        }

        protected override void Init()
        {
        }

        protected override void OnDestroy()
        {
            mEvents.Clear();
            mAsyncEvents.Clear();
            mEventToDelete.Clear();
            mProcessList.Clear();
            base.OnDestroy();
        }

        /// <summary>
        /// Every typed overload only fixes the delegate shape at the call site, then passes it on
        /// as a plain Delegate.
        /// </summary>
        public void AddListener(EGlobalEvent aEvent, Action aFunction)
        {
            AddListenerInternal(aEvent, aFunction);
        }

        public void AddListener<T1>(EGlobalEvent aEvent, Action<T1> aFunction)
        {
            AddListenerInternal(aEvent, aFunction);
        }

        public void AddListener<T1, T2>(EGlobalEvent aEvent, Action<T1, T2> aFunction)
        {
            AddListenerInternal(aEvent, aFunction);
        }

        public void AddListener<T1, T2, T3>(EGlobalEvent aEvent, Action<T1, T2, T3> aFunction)
        {
            AddListenerInternal(aEvent, aFunction);
        }

        public void AddListener<T1, T2, T3, T4>(EGlobalEvent aEvent, Action<T1, T2, T3, T4> aFunction)
        {
            AddListenerInternal(aEvent, aFunction);
        }

        public void RemoveListener(EGlobalEvent aEvent, Action aFunction)
        {
            RemoveListenerInternal(aEvent, aFunction);
        }

        public void RemoveListener<T1>(EGlobalEvent aEvent, Action<T1> aFunction)
        {
            RemoveListenerInternal(aEvent, aFunction);
        }

        public void RemoveListener<T1, T2>(EGlobalEvent aEvent, Action<T1, T2> aFunction)
        {
            RemoveListenerInternal(aEvent, aFunction);
        }

        public void RemoveListener<T1, T2, T3>(EGlobalEvent aEvent, Action<T1, T2, T3> aFunction)
        {
            RemoveListenerInternal(aEvent, aFunction);
        }

        public void RemoveListener<T1, T2, T3, T4>(EGlobalEvent aEvent, Action<T1, T2, T3, T4> aFunction)
        {
            RemoveListenerInternal(aEvent, aFunction);
        }

        /// <summary>
        /// A key with no listeners ever added is ignored, and no CustomEvent is created for it.
        /// </summary>
        public void Dispatch(EGlobalEvent aEvent, params object[] aParams)
        {
            if (mEvents.ContainsKey(aEvent))
            {
                mEvents[aEvent].Dispatch(false, aParams);
                CheckRef(aEvent);
            }
        }

        /// <summary>
        /// The key is stored with the event so that Update can run CheckRef again after flushing.
        /// </summary>
        public void DispatchAsync(EGlobalEvent aEvent, params object[] aParams)
        {
            if (mEvents.ContainsKey(aEvent))
            {
                mEvents[aEvent].DispatchAsync(aParams);
                EventInfo info = new EventInfo();
                info.mEvent = mEvents[aEvent];
                info.mEventType = aEvent;
                mAsyncEvents.Add(info);
                CheckRef(aEvent);
            }
        }

        private void Update()
        {
            if (mAsyncEvents != null)
            {
                // A flushed listener that calls DispatchAsync refills mAsyncEvents and causes
                // another pass. The check fails for counts 0 to 100 and passes at 101, so the loop
                // breaks after the 102nd pass, and what is left is flushed next frame.
                int procesLoop = 0;
                while (mAsyncEvents.Count > 0)
                {
                    mProcessList.Clear();
                    mProcessList.AddRange(mAsyncEvents);
                    mAsyncEvents.Clear();
                    for (int i = 0; i < mProcessList.Count; i++)
                    {
                        mProcessList[i].mEvent.FlushAsyncCommand();
                        CheckRef(mProcessList[i].mEventType);
                    }

                    if (procesLoop++ > 100)
                    {
                        Debug.LogError("Infinite loop detected");
                        break;
                    }
                }

                for (int i = 0; i < mEventToDelete.Count; i++)
                {
                    // A key may be listed twice, may already have been removed, or may have had a
                    // listener added since it was listed, so it is checked again.
                    if (mEvents.ContainsKey(mEventToDelete[i]))
                    {
                        mEvents[mEventToDelete[i]].CleanListener();
                        // CleanListener runs first, so the count reflects the cleaned listener
                        // list, and the entry is removed only if it is still empty.
                        if (mEvents[mEventToDelete[i]].Count <= 0)
                        {
                            mEvents.Remove(mEventToDelete[i]);
                        }
                    }
                }
                mEventToDelete.Clear();
            }
        }

        /// <summary>
        /// Marks the event for removal only; the next Update keeps the entry if a listener was
        /// added meanwhile.
        /// </summary>
        private void CheckRef(EGlobalEvent aEvent)
        {
            // Uses the indexer directly, so the key must already be in mEvents.
            if (mEvents[aEvent].Count <= 0)
            {
                mEventToDelete.Add(aEvent);
            }
        }

        private void CheckEvent(EGlobalEvent aEvent)
        {
            if (!mEvents.ContainsKey(aEvent))
            {
                mEvents.Add(aEvent, new CustomEvent());
            }
        }

        private void AddListenerInternal(EGlobalEvent aEvent, Delegate aFunction)
        {
            CheckEvent(aEvent);
            mEvents[aEvent].AddListener(aFunction);
        }

        private void RemoveListenerInternal(EGlobalEvent aEvent, Delegate aFunction)
        {
            // Removing a listener from an unknown key does nothing and creates no entry.
            if (mEvents.TryGetValue(aEvent, out CustomEvent customEvent))
            {
                customEvent.RemoveListener(aFunction);
                CheckRef(aEvent);
            }
        }

        /// <summary>
        /// Pairs a queued CustomEvent with its key, which CheckRef needs after the flush.
        /// </summary>
        private class EventInfo
        {
            public EGlobalEvent mEventType;
            public CustomEvent mEvent;
        }
    }
}
