/*
 * Instantiates manager prefabs under one persistent Managers object and lets code fetch them by
 * type. Start registers each prefab as a DependencyNode in shared static tables. Load, or
 * LoadAsync spread over frames, then instantiates those nodes as children of this object. It can
 * optionally order them so that every manager's declared dependencies are created first. Get<T>
 * finds a manager among those children and caches it by type. Start must run before LoadAsync or
 * Get can work, and loading happens at most once, since both load paths stop early once mIsLoaded
 * is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


namespace Core
{
	public class Managers : MonoBehaviour {
    private const string TAG = "Managers";

    [SerializeField]
    private GameObject[] m_ManagerPrefabs;

    /// <summary>
    /// Filled lazily by Get&lt;T&gt;; misses are not stored, so they are retried on the next call.
    /// </summary>
    private static readonly Dictionary<Type, MonoBehaviour> mManagersInstanceMap = new Dictionary<Type, MonoBehaviour>();
    private static readonly Dictionary<Type, DependencyNode> mDependenciesList = new Dictionary<Type, DependencyNode>();
    /// <summary>
    /// Nodes not yet instantiated, kept in registration order; loading empties it.
    /// </summary>
    private static readonly List<DependencyNode> mNodeList = new List<DependencyNode>();

    private static Managers mInstance = null;
    private static bool mIsLoaded = false;

    private void Start() {
        mInstance = this;

        // Empty slots are skipped, and an exception while registering one prefab is swallowed so
        // the rest still register.
        for (int i = 0; i < m_ManagerPrefabs.Length; i++) {
            if (!m_ManagerPrefabs[i])
                continue;

            try {
                CreateNode(m_ManagerPrefabs[i]);
            }
            catch (Exception) {
            }
        }

        // Keeps this object, and every manager later parented to it, alive across scene loads.
        DontDestroyOnLoad(this);
    }

    private static void CreateNode(GameObject aPrefab) {
        // Finds a component whose type name equals the prefab's name; a prefab without one, or one
        // repeating an already registered type, is not registered.
        var prefabComponent = aPrefab.GetComponent(aPrefab.name);
        if (!ReferenceEquals(prefabComponent, null)) {
            var type = prefabComponent.GetType();

            if (!mDependenciesList.ContainsKey(type)) {
                var node = new DependencyNode(aPrefab, type);
                mDependenciesList.Add(type, node);
                mNodeList.Add(node);
            }
        }
    }

    /// <summary>
    /// Links the node to each type named by its DependencyAttributes, in both directions; a named
    /// type that was never registered throws and aborts the load.
    /// </summary>
    private static void LinkDependencies(Type aType) {
        if (mDependenciesList.ContainsKey(aType)) {
            var dependencyNode = mDependenciesList[aType];

            var attributes = aType.GetCustomAttributes(true);
            foreach (var attribute in attributes) {
                if (attribute is DependencyAttribute) {
                    var dependencyList = ((DependencyAttribute)attribute).Dependencies;
                    foreach (var dependency in dependencyList) {
                        if (mDependenciesList.ContainsKey(dependency)) {
                            dependencyNode.SetParent(dependency);
                            mDependenciesList[dependency].SetChild(aType);
                        }
                        else {
                            throw new Exception($"Manager {dependency} not found and {aType} need that!");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With dependencies on, each pass instantiates the first node in list order whose parents are
    /// all processed. Example: list [A, B] where A depends on B; pass one skips A and creates B,
    /// and pass two creates A.
    /// </summary>
    public static void Load(bool aIsDependenciesEnabled = false) {
        if (mNodeList.Count == 0 || mIsLoaded) {
            return;
        }

        if (aIsDependenciesEnabled) {
            // linked dependencies
            foreach (var type in mDependenciesList.Keys) {
                LinkDependencies(type);
            }

            // instantiate nodes based on dependencies
            while (mNodeList.Count > 0) {
                var count = mNodeList.Count;
                for (int i = 0; i < mNodeList.Count; i++) {
                    var node = mNodeList[i];

                    if (!HaveUnprocessedParent(node)) {
                        InstantiateNode(node);

                        mNodeList.Remove(node);
                        // Leaving the scan after a removal restarts it from the front, so an
                        // earlier node freed by this one is picked up on the next pass.
                        break;
                    }
                }
                // Managers that depend on each other in a loop can never be instantiated.
                if (mNodeList.Count == count)
                    throw new Exception($"Managers {string.Join(", ", mNodeList.ConvertAll(x => x.Owner))} depend on each other!");
            }
        }
        else {
            foreach (var node in mNodeList)
                InstantiateNode(node);
            mNodeList.Clear();
        }

        mIsLoaded = true;
    }

    /// <summary>
    /// Needs Start to have run, since the coroutine is started on mInstance; returns at once and
    /// the caller polls the returned info.
    /// </summary>
    public static AsyncManagersLoadInfo LoadAsync(bool aIsDependenciesEnabled = false) {
        var info = new AsyncManagersLoadInfo();

        mInstance.StartCoroutine(mInstance.InstantiateManagers(aIsDependenciesEnabled, info));

        return info;
    }

    /// <summary>
    /// Follows the same order as Load, but yields before each link and each instantiation, and
    /// Unity resumes such a yield on the next frame.
    /// </summary>
    IEnumerator InstantiateManagers(bool aIsDependenciesEnabled, AsyncManagersLoadInfo aAsyncLoad) {
        if (mNodeList.Count == 0 || mIsLoaded) {
            yield break;
        }

        aAsyncLoad.SetProgress(0f);
        var loadIndex = 0;
        var loadCount = mNodeList.Count;

        if (aIsDependenciesEnabled) {
            // linked dependencies
            foreach (var type in mDependenciesList.Keys) {
                yield return aAsyncLoad;
                LinkDependencies(type);
            }

            // instantiate nodes based on dependencies
            while (mNodeList.Count > 0) {
                var count = mNodeList.Count;
                for (int i = 0; i < mNodeList.Count; i++) {
                    var node = mNodeList[i];

                    if (!HaveUnprocessedParent(node)) {
                        yield return aAsyncLoad;
                        InstantiateNode(node);

                        mNodeList.RemoveAt(i);
                        break;
                    }
                }
                if (mNodeList.Count == count)
                    throw new Exception($"Managers {string.Join(", ", mNodeList.ConvertAll(x => x.Owner))} depend on each other!");
                // Set after each node with the index before incrementing: with 4 nodes it becomes
                // 0, 0.25, 0.5 and 0.75, so completion shows in IsDone rather than in Progress.
                aAsyncLoad.SetProgress((float)(loadIndex++)/loadCount);
            }
        }
        else {
            foreach (var node in mNodeList) {
                yield return aAsyncLoad;
                InstantiateNode(node);
                aAsyncLoad.SetProgress((float)(loadIndex++)/loadCount);
            }
            mNodeList.Clear();
        }

        aAsyncLoad.SetCompleted();

        mIsLoaded = true;
    }

    private static void InstantiateNode(DependencyNode aNode) {
        // Parenting under the Managers object is what lets Get<T> find the instance with
        // GetComponentInChildren.
        var go = Instantiate(aNode.Prefab, mInstance.transform);
        go.name = aNode.Prefab.name;
        aNode.SetProcessed();
    }

    /// <summary>
    /// A node is blocked while any parent is unprocessed; a node without parents is never blocked.
    /// </summary>
    public static bool HaveUnprocessedParent(DependencyNode aNode) {
        if (aNode.HaveParent) {
            foreach (var type in aNode.Parents) {
                var node = mDependenciesList[type];

                if (!node.IsProcessed)
                    return true;
            }
        }

        return false;
    }

    public static bool IsReady() {
        return !ReferenceEquals(mInstance, null);
    }

    public static bool IsLoaded() {
        return mIsLoaded;
    }

    /// <summary>
    /// Returns null before Start has run, or if no child, active or inactive, carries T.
    /// </summary>
    public static T Get<T>() where T : MonoBehaviour {
        if (!ReferenceEquals(mInstance, null)) {
            MonoBehaviour manager;
            if (!mManagersInstanceMap.TryGetValue(typeof(T), out manager)) {
                manager = mInstance.GetComponentInChildren<T>(true);
                if (manager != null)
                    mManagersInstanceMap.Add(typeof(T), manager);
            }

            return manager as T;
        }

        return null;
    }
}

/// <summary>
/// Progress handle returned by LoadAsync; only code in this assembly can set it.
/// </summary>
public class AsyncManagersLoadInfo {
    private float mProgress;
    private bool mIsDone;

    public float Progress => mProgress;

    public bool IsDone => mIsDone;

    internal void SetProgress(float aValue) {
        mProgress = aValue;
    }

    internal void SetCompleted() {
        mIsDone = true;
    }
}
}
