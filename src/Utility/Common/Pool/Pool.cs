using System.Collections.Generic;
using UnityEngine;

namespace Utility.Common.Pool
{
    /// <summary>
    /// Manager of a collection of poolable objects.
    /// </summary>
    /// <typeparam name="T">The type of Poolable objects to store in this object.</typeparam>
    public class Pool<T> : IPool
        where T : Poolable
    {
        /// <summary>
        /// Type-agnostic queue of the objects currently in the pool.
        /// </summary>
        private Queue<Poolable> mPoolQueue;

        private GameObject mPoolContainer;  // contains a structure folder to encapsulate poolables in hierarchy
        private T mPrefab;                  // main prefab for objects in this pool
        private string mName;

        /// <summary>
        /// Construction parameterized with pool size.
        /// </summary>
        /// <param name="aSize">Amount of objects that should be pooled by this object.</param>
        /// <param name="aParent"></param>
        public Pool(string aName, int aSize, Transform aParent = null)
        {
            Init(aName, aSize, null, aParent);
        }

        /// <summary>
        /// Construction parameterized with pool size and poolable prefab object
        /// </summary>
        /// <param name="aSize"></param>
        /// <param name="aPrefab"></param>
        /// <param name="aParent"></param>
        public Pool(string aName, int aSize, T aPrefab, Transform aParent = null)
        {
            Init(aName, aSize, aPrefab, aParent);
        }

        /// <summary>
        /// The given name of this pool.
        /// </summary>
        public string Name
        {
            get { return mName; }
        }

        /// <summary>
        /// The number of objects currently in the pool.
        /// </summary>
        public int Size
        {
            get { return mPoolQueue.Count; }
        }

        /// <summary>
        /// Initialize this pool.
        /// </summary>
        /// <param name="aName">Pool given name.</param>
        /// <param name="aSize">Pool size, or amount of objects to pre-generate at start or release.</param>
        /// <param name="aPrefab">Object to derive pool objects from. Its game object is cloned for each new pooled object;
        /// when null, each new pooled object is an empty game object with a T component added.</param>
        /// <param name="aParent">Parent container transform for this pool.</param>
        private void Init(string aName, int aSize, T aPrefab, Transform aParent = null)
        {
            mName = aName;
            mPoolQueue = new Queue<Poolable>();
            // The container is named "Pool[" + name + "]". Without a parent it stays at the scene
            // root.
            mPoolContainer = new GameObject("Pool[" + aName + "]");
            mPrefab = aPrefab;
            if (aParent)
            {
                mPoolContainer.transform.SetParent(aParent);
            }

            ExpandTo(aSize);
        }

        /// <summary>
        /// Expands this pool to at least the given PoolSize amount of objects.
        /// </summary>
        /// <param name="aSize">The mimimum amount of pooled objects this object should store after.</param>
        public void ExpandTo(int aSize)
        {
            // A negative size clamps to zero, so nothing is created.
            if (aSize < 0)
            {
                aSize = 0;
            }

            // Only grows; a larger queue is never trimmed. Objects currently handed out don't
            // count, so expanding after handing some out creates new ones.
            while (mPoolQueue.Count < aSize)
            {
                Poolable newObj = CreateNew();
                SetInPool(newObj);
            }
        }

        /// <summary>
        /// From the Pool's list, obtain the next available object.
        /// </summary>
        /// <returns></returns>
        public Poolable GetFromPool()
        {
            Poolable pObj;
            // An empty pool never fails. It creates a fresh owned object, which joins the queue
            // only once SetInPool is called on it.
            if (mPoolQueue.Count > 0)
            {
                pObj = mPoolQueue.Dequeue();
            }
            else
            {
                pObj = CreateNew();
            }

            // Detached and notified before activation, so OnEnable runs after OnExitPool.
            pObj.transform.SetParent(null);
            pObj.OnExitPool();

            pObj.gameObject.SetActive(true);

            return pObj;
        }

        /// <summary>
        /// Return a specific pooled object to the pool.
        /// </summary>
        public void SetInPool(Poolable aPoolableObj)
        {
            // OnEnterPool runs while the object is still active and under its old parent. Nothing
            // checks for duplicates, so returning the same object twice queues it twice.
            aPoolableObj.OnEnterPool();
            aPoolableObj.transform.SetParent(mPoolContainer.transform);
            aPoolableObj.gameObject.SetActive(false);
            mPoolQueue.Enqueue(aPoolableObj);
        }

        /// <summary>
        /// Delete all pool managed objects.
        /// </summary>
        public void Release()
        {
            // Destroys only queued objects. Objects handed out are not tracked and survive, and
            // the container object is left in place.
            while (mPoolQueue.Count > 0)
            {
                Poolable toDestroy = mPoolQueue.Dequeue();
                if (toDestroy != null)
                {
                    toDestroy.OnReleasePool();
                    GameObject.Destroy(toDestroy.gameObject);
                }
            }
            mPoolQueue.Clear();
        }

        /// <summary>
        /// Instantiate a new poolable object if needed.
        /// </summary>
        /// <returns>A newly instantiated object of a Poolable derived type.</returns>
        private Poolable CreateNew()
        {
            GameObject go;
            T pObj;
            // Uses Unity object truthiness, so a destroyed prefab counts as absent. The prefab's
            // root must carry T for GetComponent to find it.
            if (mPrefab)
            {
                go = GameObject.Instantiate(mPrefab.gameObject);
                pObj = go.GetComponent<T>();
            }
            else
            {
                go = new GameObject(mName);
                pObj = go.AddComponent<T>();
            }

            // Set on every created object so it can find its way back to this pool.
            pObj.SetPoolOwner(this);
            return pObj;
        }
    }
}
