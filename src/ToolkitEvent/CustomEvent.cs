/*=============================================================================================

    A simple Event system for ease of usage when need absolute control of execution order.

USED IN SCENARIO:
    -> Execution Order is important in the Game.
    -> Breaking down a huge/long Enumerator, on important event.

====================================================================================================*/
using System;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

namespace ToolkitEvent
{
    public class CustomEvent
    {
#if UNITY_EDITOR
        [DebuggerDisplay("{GetTargetName(),nq}")]
#endif
        private class Listener
        {
            public readonly Delegate mCallback;

            public Listener(Delegate aCallback) { mCallback = aCallback; }

            public bool IsNull()
            {
                return mCallback == null || (mCallback.Target != null && mCallback.Target.Equals(null));
            }

            public void Dispatch(params object[] aArguments)
            {
                if (mCallback != null)
                {
                    mCallback.DynamicInvoke(aArguments);
                }
            }

            public string GetTargetName()
            {
                return mCallback.Target + " => " + mCallback.Method;
            }
        }

        #region Variables
        
        private readonly List<Listener> mListeners = new List<Listener>();
        private readonly List<Listener> mDeletedListener = new List<Listener>();
        protected bool mInsideDispatch = false;
        private List<object[]> mCommandQueue;
        #endregion Variables

        #region Debug

        /// <summary>
        /// Count of the active listener.
        /// </summary>
        public int Count {
            get {
                return mListeners.Count;
            }
        }

        public void PrintListeners()
        {
            for (int i = 0; i < mListeners.Count; ++i)
            {
                UnityEngine.Debug.Log("<color=yellow><B>Listener: " + mListeners[i].GetTargetName() + "</B></color>");
            }
        }

        /// <summary>
        /// For Direct String display if you don't want to unravel the list.
        /// </summary>
        public string GetListenerStr()
        {
            string lListerTarget = string.Empty;

            for (int i = 0; i < mListeners.Count; ++i)
            {
                lListerTarget += "{Listener :: " + mListeners[i].GetTargetName() + "}";
            }

            return lListerTarget;
        }

        /// <summary>
        /// Used to backtrack the listeners.
        /// </summary>
        public List<string> GetAllReferences() {
            List<string> lListerTarget = new List<string>();
            for (int i = 0; i < mListeners.Count; i++)
            {
                lListerTarget.Add("<color=yellow>Listener: " + mListeners[i].GetTargetName() + "</color>");
            }

            return lListerTarget;
        }

        #endregion

        /// <summary>
        /// Removes the listeners that were marked for removal.
        /// NOTE: The Clean is already performed at the end of the Dispatch, use this when no Dispatch follows.
        /// </summary>
        public void CleanListener() {
            if (mDeletedListener.Count > 0)
            {
                foreach (Listener lListener in mDeletedListener)
                {
                    mListeners.Remove(lListener);
                }
                mDeletedListener.Clear();
            }
        }

        public void AddListener(Delegate aFunction)
        {
            mListeners.Add(new Listener(aFunction));
        }

        public void RemoveListener(Delegate aFunction)
        {
            for (int i = 0; i < mListeners.Count; ++i)
            {
                Listener lCurrentListener = mListeners[i];

                if (lCurrentListener != null && lCurrentListener.mCallback == aFunction)
                {
                    mDeletedListener.Add(lCurrentListener);
                    break;
                }
            }

            if (!mInsideDispatch && mDeletedListener.Count > 0)
            {
                foreach (Listener lListener in mDeletedListener)
                {
                    mListeners.Remove(lListener);
                }
                mDeletedListener.Clear();
            }
        }

        public void DispatchAsync(params object[] aParams) {
            if (mCommandQueue == null) { mCommandQueue = new List<object[]>(); }
            mCommandQueue.Add(aParams);
        }

        /// <summary>
        /// Dispatch the event. Re-entrant dispatch of the same event is ignored unless async is set.
        /// </summary>
        public void Dispatch(bool async, params object[] aParams)
        {
            if (mInsideDispatch == false || async == true)
            {
                bool lWasInsideDispatch = mInsideDispatch;
                mInsideDispatch = true;

                int lCount = mListeners.Count;

                try
                {
                    for (int i = 0; i < lCount; ++i)
                    {
                        Listener lCurrentListener = mListeners[i];
                        if (lCurrentListener.IsNull() == false)
                        {
                            lCurrentListener.Dispatch(aParams);
                        }
                        else
                        {
                            mDeletedListener.Add(lCurrentListener);
                        }
                    }
                }
                finally
                {
                    // Also on a throwing listener; a nested async Dispatch leaves the flag, and the removals, to the outer one
                    mInsideDispatch = lWasInsideDispatch;
                }

                if (!mInsideDispatch && mDeletedListener.Count > 0)
                {
                    foreach (Listener lListener in mDeletedListener)
                    {
                        mListeners.Remove(lListener);
                    }
                    mDeletedListener.Clear();
                }
            }
            else
            {
                // Moved the Listener into a string as it would dissapear otherwise when we do the log at the end and a listener had been marked for removal, but not been removed yet
                string listenerTarget = GetListenerStr();
                string callstack = Environment.StackTrace;

                UnityEngine.Debug.LogError("Nested Dispatch of the same event is ignored at " + listenerTarget + " CallStack: " + callstack);
            }
        }

        public void FlushAsyncCommand() {
            
            if (mCommandQueue != null && mCommandQueue.Count > 0)
            {
                for (int i = 0; i < mCommandQueue.Count; i++)
                {
                    Dispatch(true, mCommandQueue[i]);
                }
                mCommandQueue.Clear();
            }
            
            // Just incase there is an async dispatch that caused the deletion of a listener, note that normally it would've been cleaned up in "Dispatch" so there should be no performance hit
            CleanListener();
        }

    }
}
