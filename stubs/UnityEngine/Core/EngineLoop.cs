// Stands in for Unity's player loop (not a Unity API): runs frames of layout, Start, the 2D physics
// step, Update, coroutines, LateUpdate, end-of-frame coroutines and deferred destruction, and keeps
// the scene's objects.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
        static List<Action> sNextFrame = new List<Action>();
        static readonly ConcurrentQueue<Action> sPosted = new ConcurrentQueue<Action>();

        /// <summary>Set by Application.Quit; the host ends its loop when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame, advancing Time by the real time since the previous frame.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            Input.BeginFrame();
            // Layout Unity builds before drawing the previous frame.
            UI.LayoutGroup.LayoutAll();

            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (!b.mStarted && Live(b) && b.isActiveAndEnabled)
                    b.CallStart();

            List<Action> deferred = sNextFrame;
            sNextFrame = new List<Action>();
            Action posted;
            while (sPosted.TryDequeue(out posted))
                deferred.Add(posted);
            foreach (Action action in deferred)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }

            Physics2D.Step();

            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (b.mStarted && Live(b) && b.isActiveAndEnabled)
                    b.Send("Update");

            StepCoroutines(false);

            foreach (MonoBehaviour b in sBehaviours.ToArray())
                if (b.mStarted && Live(b) && b.isActiveAndEnabled)
                    b.Send("LateUpdate");

            StepCoroutines(true);

            ProcessDestroyQueue();
            sBehaviours.RemoveAll(b => b.mDestroyed || !b.mAwoken);
            sCoroutines.RemoveAll(c => c.mDone);
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given real time, about sixty a second.</summary>
        public static void RunFor(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            do
            {
                Frame();
                if (QuitRequested)
                    return;
                Thread.Sleep(16);
            }
            while (Time.realtimeSinceStartup < end);
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
                Frame();
        }

        /// <summary>Destroys every object and clears all state, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            foreach (GameObject root in sRoots.ToArray())
                Object.DestroyImmediate(root);
            sRoots.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sDestroyQueue.Clear();
            sNextFrame.Clear();
            sPosted.Clear();
            QuitRequested = false;
            Time.Reset();
            Physics2D.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Host.SpokenWords = null;
            AudioSource.Played.Clear();
            I2.Loc.LocalizationManager.Reset();
        }

        /// <summary>The root objects of the scene, in order.</summary>
        public static IReadOnlyList<GameObject> Roots { get { return sRoots; } }

        /// <summary>The active objects and components of a type in the scene, in hierarchy order.</summary>
        internal static IEnumerable<Object> SceneObjects(Type type)
        {
            foreach (GameObject root in sRoots.ToArray())
                foreach (Object o in SceneObjects(root, type))
                    yield return o;
        }

        static IEnumerable<Object> SceneObjects(GameObject go, Type type)
        {
            if (go.mDestroyed || !go.activeInHierarchy)
                yield break;
            if (type.IsInstanceOfType(go))
                yield return go;
            foreach (Component c in go.mComponents.ToArray())
                if (!c.mDestroyed && type.IsInstanceOfType(c))
                    yield return c;
            foreach (Transform child in go.transform.mChildren.ToArray())
                foreach (Object o in SceneObjects(child.gameObject, type))
                    yield return o;
        }

        static bool Live(MonoBehaviour b) { return !b.mDestroyed && b.mAwoken; }

        internal static void AddRoot(GameObject go) { sRoots.Add(go); }
        internal static void RemoveRoot(GameObject go) { sRoots.Remove(go); }
        internal static int RootIndex(GameObject go) { return sRoots.IndexOf(go); }

        internal static void Register(MonoBehaviour behaviour) { sBehaviours.Add(behaviour); }

        internal static void AddCoroutine(Coroutine coroutine) { sCoroutines.Add(coroutine); }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in sCoroutines)
                if (c.mOwner == (object)owner && (match == null || match(c)))
                    c.Stop();
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in sCoroutines.ToArray())
            {
                if (c.mDone)
                    continue;
                if (c.mOwner.mDestroyed || !c.mOwner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.Ready(endOfFrame))
                    c.Resume();
            }
        }

        /// <summary>Runs an engine-side completion (video prepared, ...) at the start of the next frame.</summary>
        internal static void RunNextFrame(Action action) { sNextFrame.Add(action); }

        /// <summary>From any thread (a plug-in's callback): runs the action on the main thread, at the start of a frame.</summary>
        internal static void Post(Action action) { sPosted.Enqueue(action); }

        internal static void QueueDestroy(Object obj, float when)
        {
            sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, when));
        }

        static void ProcessDestroyQueue()
        {
            List<KeyValuePair<Object, float>> due = sDestroyQueue.FindAll(e => e.Value <= Time.time);
            sDestroyQueue.RemoveAll(e => e.Value <= Time.time);
            foreach (KeyValuePair<Object, float> entry in due)
                Object.DestroyImmediate(entry.Key);
        }
    }
}
