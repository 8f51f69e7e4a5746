/*
 * Base component for pooled objects. Pool.CreateNew records the owning pool through SetPoolOwner,
 * and Pool calls the empty virtual hooks when it parks, hands out or destroys an instance.
 */
using UnityEngine;

namespace Utility.Common.Pool
{
    public abstract class Poolable : MonoBehaviour, IPoolable
    {
        private IPool mPool;

        public IPool Pool
        {
            get { return mPool; }
        }

        public void SetPoolOwner(IPool aPool)
        {
            mPool = aPool;
        }

        public virtual void OnEnterPool()
        {
        }

        public virtual void OnExitPool()
        {
        }

        public virtual void OnReleasePool()
        {
        }
    }
}
