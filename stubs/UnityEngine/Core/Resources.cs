// Stands in for Unity's UnityEngine.Resources: assets loaded by path, each built once by the asset
// loader and then shared.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

        /// <summary>
        /// Builds the asset stored under a Resources path (without extension), or returns null when
        /// there is none: by default the JSON files under the output's Resources folder.
        /// </summary>
        internal static Func<string, Object> Loader = AssetLoader.Load;

        /// <summary>The asset at path; for a Component type, that component on the loaded prefab.</summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (!sLoaded.TryGetValue(path, out asset))
            {
                asset = Loader != null ? Loader(path) : null;
                if (asset != null)
                    sLoaded[path] = asset;
            }
            if (typeof(Component).IsAssignableFrom(typeof(T)) && asset is GameObject)
                return ((GameObject)asset).GetComponent<T>();
            return asset as T;
        }

        /// <summary>Nothing is held beyond what the loaded assets share, so there is nothing to free.</summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

        internal static void Reset()
        {
            sLoaded.Clear();
            AssetLoader.Reset();
        }
    }
}
