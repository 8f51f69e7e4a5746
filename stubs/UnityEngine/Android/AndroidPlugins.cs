// Stands in for the Android plug-ins the app calls through AndroidJavaClass: a small table keyed by
// the last part of the Java class name. A plug-in answers the app the way Android's
// UnitySendMessage does: a message to the active object of that name, on the main thread.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal abstract class AndroidPlugin
    {
        /// <summary>A static or instance method of the plug-in's Java class; returns what Java would.</summary>
        internal abstract object Call(string methodName, object[] args);
    }

    internal static class AndroidPlugins
    {
        static readonly Dictionary<string, AndroidPlugin> sPlugins = new Dictionary<string, AndroidPlugin>
        {
            { "PS4Discovery", new DiscoveryPlugin() },
            { "TestPlugin", new SpeechPlugin() },
        };

        internal static object Call(string className, string methodName, object[] args)
        {
            AndroidPlugin plugin;
            if (!sPlugins.TryGetValue(className.Substring(className.LastIndexOf('.') + 1), out plugin))
                return null;
            return plugin.Call(methodName, args);
        }

        /// <summary>UnitySendMessage: from any thread, calls methodName(message) on the named object during the next frame.</summary>
        internal static void SendMessage(string objectName, string methodName, string message)
        {
            EngineLoop.Post(() =>
            {
                foreach (Object o in EngineLoop.SceneObjects(typeof(GameObject)))
                {
                    if (o.name == objectName)
                    {
                        ((GameObject)o).SendMessage(methodName, message);
                        return;
                    }
                }
                Debug.LogError("UnitySendMessage: object " + objectName + " not found!");
            });
        }
    }
}
