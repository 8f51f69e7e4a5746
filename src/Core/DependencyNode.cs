/*
 * Describes one type in a dependency graph: it holds a prefab and an owner type, and records child
 * and parent types in lists that are created on first use. SetChild and SetParent refuse a type
 * already on the opposite list, so one node can't hold the same type as both parent and child.
 * Duplicates within one list are allowed. A processed flag, which starts false and has no reset,
 * lets a caller mark the node as handled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core
{
    public class DependencyNode
    {
        private const string TAG = "DependencyNode";
        private GameObject mPrefab;
        private Type mOwner;
        /// <summary>
        /// Childs and Parents stay null until the first SetChild or SetParent, so callers should
        /// test HaveChild or HaveParent before iterating.
        /// </summary>
        private List<Type> mChilds;
        private List<Type> mParents;
        private bool mIsProcessed;

        public DependencyNode(GameObject aPrefab, Type aOwner)
        {
            mPrefab = aPrefab;
            mOwner = aOwner;
            mIsProcessed = false;
        }

        public Type Owner
        {
            get
            {
                return mOwner;
            }
        }

        public bool IsProcessed
        {
            get
            {
                return mIsProcessed;
            }
        }

        public List<Type> Childs
        {
            get
            {
                return mChilds;
            }
        }

        public List<Type> Parents
        {
            get
            {
                return mParents;
            }
        }

        public GameObject Prefab
        {
            get
            {
                return mPrefab;
            }
        }

        /// <summary>
        /// A null list and an empty list both count as having no parent.
        /// </summary>
        public bool HaveParent
        {
            get
            {
                if (mParents != null)
                    return mParents.Count > 0;
                return false;
            }
        }

        public bool HaveChild
        {
            get
            {
                if (mChilds != null)
                    return mChilds.Count > 0;
                return false;
            }
        }

        public void SetChild(Type aType)
        {
            if (mChilds == null)
            {
                mChilds = new List<Type>();
            }
            // The list is created before this check, so a rejected call still leaves Childs as an
            // empty list instead of null.
            if (mParents != null && mParents.Contains(aType))
            {
                throw new Exception();
            }
            mChilds.Add(aType);
        }

        public void SetParent(Type aType)
        {
            if (mParents == null)
            {
                mParents = new List<Type>();
            }
            // A type that is already a child throws a bare Exception, so the same type can't
            // become a parent of this node.
            if (mChilds != null && mChilds.Contains(aType))
            {
                throw new Exception();
            }
            mParents.Add(aType);
        }

        public void SetProcessed()
        {
            mIsProcessed = true;
        }
    }
}
