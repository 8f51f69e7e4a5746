// Stands in for Unity's UnityEngine.MonoBehaviour: the script callbacks at Unity's moments and coroutines.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool mAwoken;
        [NonSerialized] internal bool mStarted;
        [NonSerialized] bool mEnableCalled;

        /// <summary>The object became active in the hierarchy (or the script was added to an active one).</summary>
        internal void OnBecameActive()
        {
            if (!mAwoken)
            {
                mAwoken = true;
                EngineLoop.Register(this);
                Send("Awake");
                if (mDestroyed || !gameObject.activeInHierarchy)
                    return;
            }
            if (enabled && !mEnableCalled)
            {
                mEnableCalled = true;
                Send("OnEnable");
            }
        }

        /// <summary>The object left the hierarchy's active part, or the script is being destroyed.</summary>
        internal void OnBecameInactive()
        {
            EngineLoop.StopCoroutines(this, null);
            if (mEnableCalled)
            {
                mEnableCalled = false;
                Send("OnDisable");
            }
        }

        internal void CallDestroyed()
        {
            if (mAwoken)
            {
                mAwoken = false;
                Send("OnDestroy");
            }
            EngineLoop.StopCoroutines(this, null);
        }

        internal override void OnEnabledChanged()
        {
            if (!mAwoken || !gameObject.activeInHierarchy)
                return;
            if (enabled && !mEnableCalled)
            {
                mEnableCalled = true;
                Send("OnEnable");
            }
            else if (!enabled && mEnableCalled)
            {
                mEnableCalled = false;
                Send("OnDisable");
            }
        }

        internal object Send(string message)
        {
            return Messages.Send(this, message, typeof(MonoBehaviour));
        }

        /// <summary>Start runs once, before the first Update; an IEnumerator Start runs as a coroutine.</summary>
        internal void CallStart()
        {
            mStarted = true;
            IEnumerator routine = Send("Start") as IEnumerator;
            if (routine != null)
                StartCoroutine(routine);
        }

        // ---- Coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
                        continue;
                    int count = method.GetParameters().Length;
                    if (count > 1 || (count == 1) != (value != null))
                        continue;
                    IEnumerator routine = (IEnumerator)method.Invoke(this, count == 0 ? null : new object[] { value });
                    return StartCoroutine(routine, methodName);
                }
            }
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine, methodName);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Resume();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.mRoutine == routine); }

        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.mMethodName == methodName); }

        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, null); }
    }
}
