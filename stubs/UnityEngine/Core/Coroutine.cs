// Stands in for Unity's coroutines: UnityEngine.Coroutine and the yield instructions.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float mWaitTime;
        float mWaitUntil = -1f;

        public WaitForSecondsRealtime(float time) { mWaitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (mWaitUntil < 0f)
                    mWaitUntil = Time.realtimeSinceStartup + mWaitTime;
                bool waiting = Time.realtimeSinceStartup < mWaitUntil;
                if (!waiting)
                    mWaitUntil = -1f;
                return waiting;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitUntil(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return !mPredicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> mPredicate;
        public WaitWhile(Func<bool> predicate) { mPredicate = predicate; }
        public override bool keepWaiting { get { return mPredicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour mOwner;
        internal readonly IEnumerator mRoutine;
        internal readonly string mMethodName;
        internal bool mDone;

        // What the routine waits for: a Coroutine, a CustomYieldInstruction or nested IEnumerator,
        // a time, the end of the frame, or (anything else) the next frame.
        object mWaitFor;
        float mResumeTime;
        int mYieldFrame;
        internal bool mAtEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            mOwner = owner;
            mRoutine = routine;
            mMethodName = methodName;
        }

        internal void Stop() { mDone = true; }

        /// <summary>True once the thing the routine yielded is over.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (mAtEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            Coroutine child = mWaitFor as Coroutine;
            if (child != null)
                return child.mDone;
            if (Time.frameCount <= mYieldFrame)
                return false;
            IEnumerator nested = mWaitFor as IEnumerator;
            if (nested != null)
                return !nested.MoveNext();
            if (mWaitFor is WaitForSeconds)
                return Time.time >= mResumeTime;
            return true;
        }

        /// <summary>Runs the routine up to its next yield.</summary>
        internal void Resume()
        {
            mAtEndOfFrame = false;
            mWaitFor = null;
            while (!mDone)
            {
                bool more;
                try
                {
                    more = mRoutine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                }
                if (!more || mDone)
                {
                    mDone = true;
                    return;
                }
                object current = mRoutine.Current;
                mYieldFrame = Time.frameCount;
                if (current is CustomYieldInstruction)
                {
                    // Checked now: a condition already met does not cost a frame.
                    if (!((IEnumerator)current).MoveNext())
                        continue;
                    mWaitFor = current;
                }
                else if (current is IEnumerator)
                {
                    Coroutine child = new Coroutine(mOwner, (IEnumerator)current, null);
                    EngineLoop.AddCoroutine(child);
                    child.Resume();
                    if (child.mDone)
                        continue;
                    mWaitFor = child;
                }
                else if (current is Coroutine)
                {
                    if (((Coroutine)current).mDone)
                        continue;
                    mWaitFor = current;
                }
                else if (current is WaitForSeconds)
                {
                    mWaitFor = current;
                    mResumeTime = Time.time + ((WaitForSeconds)current).mSeconds;
                }
                else if (current is WaitForEndOfFrame)
                    mAtEndOfFrame = true;
                else
                    mWaitFor = current;
                return;
            }
        }
    }
}
