// Stands in for Unity's UnityEngine.GameObject: components, activation and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> mComponents = new List<Component>();
        [NonSerialized] internal bool mActiveSelf = true;
        [NonSerialized] internal bool mIsAsset;
        [NonSerialized] readonly Transform mTransform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        /// <summary>
        /// An asset object (a loaded prefab) is never part of the running scene: it is not active in
        /// the hierarchy, so its behaviours never wake. Its clones are.
        /// </summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            mIsAsset = asset;
            // Every object carries a RectTransform, so UI code finds one wherever it looks.
            mTransform = new RectTransform();
            // Unity gives a plain Transform to a GameObject built by code without UI components.
            // In this stub even such an object gets a RectTransform.
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            if (!asset)
                EngineLoop.AddRoot(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return mTransform; } }

        /// <summary>
        /// Any string is accepted as the tag in this stub, unlike Unity, which throws when the tag
        /// is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored as the layer in this stub, unlike Unity, which rejects a layer outside
        /// 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf)
                    return false;
                Transform parent = mTransform.mParent;
                return parent == null ? !mIsAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            mActiveSelf = value;
            if (activeInHierarchy != wasActive)
                HierarchyActivationChanged(this, !wasActive);
        }

        /// <summary>
        /// Runs Awake/OnEnable (becameActive) or OnDisable over the part of the tree under root
        /// whose activity followed root's.
        /// </summary>
        internal static void HierarchyActivationChanged(GameObject root, bool becameActive)
        {
            if (root.mDestroyed)
                return;
            Component[] components = root.mComponents.ToArray();
            foreach (Component c in components)
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour == null || behaviour.mDestroyed)
                    continue;
                if (becameActive)
                {
                    if (root.activeInHierarchy)
                        behaviour.OnBecameActive();
                }
                else
                    behaviour.OnBecameInactive();
            }
            // Children that are inactive themselves did not change.
            Transform[] children = root.mTransform.mChildren.ToArray();
            foreach (Transform child in children)
                if (child.gameObject.mActiveSelf)
                    HierarchyActivationChanged(child.gameObject, becameActive);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
                return mTransform;
            Component component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && activeInHierarchy)
                behaviour.OnBecameActive();
            return component;
        }

        /// <summary>Adds a component without running any callback (cloning, loading).</summary>
        internal void AttachComponent(Component component)
        {
            component.mGameObject = this;
            mComponents.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
                if (c is T && !c.mDestroyed)
                    return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c) && !c.mDestroyed)
                    return c;
            return null;
        }

        /// <summary>Finds a component by its class name (without namespace), as Unity does.</summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && c.GetType().Name == type)
                    return c;
            return null;
        }

        void CollectOwn<T>(List<T> result)
        {
            foreach (Component c in mComponents)
                if (c is T && !c.mDestroyed)
                    result.Add((T)(object)c);
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (includeInactive || activeInHierarchy)
            {
                T own = GetComponent<T>();
                if (own != null)
                    return own;
            }
            foreach (Transform child in mTransform.mChildren)
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            CollectInChildren(includeInactive, result);
        }

        void CollectInChildren<T>(bool includeInactive, List<T> result)
        {
            if (includeInactive || activeInHierarchy)
                CollectOwn(result);
            foreach (Transform child in mTransform.mChildren)
                child.gameObject.CollectInChildren(includeInactive, result);
        }

        /// <summary>This object or the nearest ancestor; only active objects are searched, as in Unity.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        // ---- Messages ----

        /// <summary>Calls methodName (with value, when it takes one argument) on every MonoBehaviour here.</summary>
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in mComponents.ToArray())
                {
                    if (!(c is MonoBehaviour) || c.mDestroyed)
                        continue;
                    for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        MethodInfo method = FindMessageMethod(t, methodName, value);
                        if (method == null)
                            continue;
                        received = true;
                        object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
                        Messages.Invoke(c, method, args);
                        break;
                    }
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        static MethodInfo FindMessageMethod(Type type, string methodName, object value)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (MethodInfo method in type.GetMethods(flags))
            {
                if (method.Name != methodName)
                    continue;
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length == 0)
                    return method;
                if (parameters.Length == 1 && (value == null ? !parameters[0].ParameterType.IsValueType : parameters[0].ParameterType.IsInstanceOfType(value)))
                    return method;
            }
            return null;
        }

        // ---- Destruction ----

        internal override void DestroyNow()
        {
            if (mDestroyed)
                return;
            if (activeInHierarchy)
                HierarchyActivationChanged(this, false);
            CallOnDestroy(this);
            if (mTransform.mParent != null)
                mTransform.mParent.mChildren.Remove(mTransform);
            else
                EngineLoop.RemoveRoot(this);
            MarkDestroyed(this);
        }

        static void CallOnDestroy(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour.mDestroyed)
                    behaviour.CallDestroyed();
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                CallOnDestroy(child.gameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.mDestroyed = true;
            foreach (Component c in go.mComponents)
                c.mDestroyed = true;
            foreach (Transform child in go.mTransform.mChildren)
                MarkDestroyed(child.gameObject);
        }
    }
}
