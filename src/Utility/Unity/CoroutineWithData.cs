using System;
using System.Collections;
using UnityEngine;

namespace Utility.Unity
{
    /// <summary>
    /// Runs a coroutine on an owner and keeps the last value of type T that it yielded. Every
    /// yielded value is passed on to the owner's coroutine, so waits and nested coroutines inside
    /// the target behave as usual.
    /// </summary>
    public class CoroutineWithData<T>
    {
        private readonly IEnumerator mTarget;
        private readonly Action<T> mOnFinished;

        /// <summary>
        /// Last value of type T yielded by the target; default until one is yielded.
        /// </summary>
        public T result;

        /// <summary>
        /// Yield this to wait until the target has finished.
        /// </summary>
        public Coroutine Coroutine { get; private set; }

        /// <param name="aOnFinished">Called with the result once the target has finished; may be null.</param>
        public CoroutineWithData(MonoBehaviour aOwner, IEnumerator aTarget, Action<T> aOnFinished)
        {
            mTarget = aTarget;
            mOnFinished = aOnFinished;
            Coroutine = aOwner.StartCoroutine(Run());
        }

        private IEnumerator Run()
        {
            while (mTarget.MoveNext())
            {
                object current = mTarget.Current;
                if (current is T)
                {
                    result = (T)current;
                }
                yield return current;
            }

            if (mOnFinished != null)
            {
                mOnFinished(result);
            }
        }
    }
}
