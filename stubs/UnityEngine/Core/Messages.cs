// Stands in for Unity's message dispatch: finds Awake, Update, ... by name on a script, private or
// public, declared on the script's class or any base class, and calls it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> sCache = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived parameterless instance method of that name, below stopAt.</summary>
        internal static MethodInfo Find(Type type, string name, Type stopAt)
        {
            MethodInfo method;
            if (sCache.TryGetValue((type, name), out method))
                return method;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != stopAt; t = t.BaseType)
            {
                method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                if (method != null)
                    break;
            }
            sCache[(type, name)] = method;
            return method;
        }

        /// <summary>Calls the message if the object has it; exceptions are logged, as Unity does.</summary>
        internal static object Send(object target, string name, Type stopAt)
        {
            MethodInfo method = Find(target.GetType(), name, stopAt);
            return method == null ? null : Invoke(target, method, null);
        }

        /// <summary>
        /// Sends a message with one argument (OnTriggerEnter2D(Collider2D) and the like) to every
        /// script on an active object that has it, enabled or not, as Unity does.
        /// </summary>
        internal static void SendToObject(GameObject go, string name, object argument)
        {
            if (go.mDestroyed || !go.activeInHierarchy)
                return;
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour == null || behaviour.mDestroyed || !behaviour.mAwoken)
                    continue;
                MethodInfo method = Find(behaviour.GetType(), name, typeof(MonoBehaviour), argument.GetType());
                if (method != null)
                    Invoke(behaviour, method, new[] { argument });
            }
        }

        /// <summary>The most derived instance method of that name taking one argument of the given type, below stopAt.</summary>
        static MethodInfo Find(Type type, string name, Type stopAt, Type argumentType)
        {
            MethodInfo method;
            string key = name + "(" + argumentType.FullName + ")";
            if (sCache.TryGetValue((type, key), out method))
                return method;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != stopAt && method == null; t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(flags))
                {
                    ParameterInfo[] parameters = candidate.GetParameters();
                    if (candidate.Name == name && parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argumentType))
                    {
                        method = candidate;
                        break;
                    }
                }
            sCache[(type, key)] = method;
            return method;
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
