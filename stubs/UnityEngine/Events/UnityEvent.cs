// Stands in for Unity's UnityEngine.Events: events with runtime listeners and the persistent
// listeners a prefab stores (target object + method name + optional argument).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>What a persistent listener passes to its method.</summary>
    public enum PersistentListenerMode
    {
        EventDefined = 0,
        Void = 1,
        Object = 2,
        Int = 3,
        Float = 4,
        String = 5,
        Bool = 6
    }

    /// <summary>
    /// Unity's persistent call also stores a call state, and calls set to Off never run; this stub
    /// has no call state, so every call with a target and method name is attempted.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] Object m_Target;
        [SerializeField] string m_MethodName;
        [SerializeField] PersistentListenerMode m_Mode;
        [SerializeField] Object m_ObjectArgument;
        [SerializeField] int m_IntArgument;
        [SerializeField] float m_FloatArgument;
        [SerializeField] string m_StringArgument;
        [SerializeField] bool m_BoolArgument;

        public PersistentCall() { }

        /// <summary>A call with the event's own arguments (or none, if the method takes none).</summary>
        public PersistentCall(Object target, string methodName)
        {
            m_Target = target;
            m_MethodName = methodName;
            m_Mode = PersistentListenerMode.EventDefined;
        }

        /// <summary>A call with a fixed argument: an Object, int, float, string or bool.</summary>
        public PersistentCall(Object target, string methodName, object argument) : this(target, methodName)
        {
            if (argument == null || argument is Object) { m_Mode = PersistentListenerMode.Object; m_ObjectArgument = (Object)argument; }
            else if (argument is int) { m_Mode = PersistentListenerMode.Int; m_IntArgument = (int)argument; }
            else if (argument is float) { m_Mode = PersistentListenerMode.Float; m_FloatArgument = (float)argument; }
            else if (argument is string) { m_Mode = PersistentListenerMode.String; m_StringArgument = (string)argument; }
            else if (argument is bool) { m_Mode = PersistentListenerMode.Bool; m_BoolArgument = (bool)argument; }
            else throw new ArgumentException("Unsupported persistent argument type " + argument.GetType());
        }

        object Argument
        {
            get
            {
                switch (m_Mode)
                {
                    case PersistentListenerMode.Object: return m_ObjectArgument;
                    case PersistentListenerMode.Int: return m_IntArgument;
                    case PersistentListenerMode.Float: return m_FloatArgument;
                    case PersistentListenerMode.String: return m_StringArgument;
                    case PersistentListenerMode.Bool: return m_BoolArgument;
                    default: return null;
                }
            }
        }

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
                return;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            object[] args;
            if (m_Mode == PersistentListenerMode.EventDefined)
                args = eventArgs;
            else if (m_Mode == PersistentListenerMode.Void)
                args = new object[0];
            else
                args = new[] { Argument };
            MethodInfo method = FindMethod(m_Target.GetType(), args, flags);
            if (method == null && m_Mode == PersistentListenerMode.EventDefined && eventArgs.Length > 0)
            {
                args = new object[0];
                method = FindMethod(m_Target.GetType(), args, flags);
            }
            if (method == null)
            {
                Debug.LogError("Persistent listener " + m_Target.GetType().Name + "." + m_MethodName + " not found for " + args.Length + " argument(s)");
                return;
            }
            try
            {
                method.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        MethodInfo FindMethod(Type type, object[] args, BindingFlags flags)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != m_MethodName)
                        continue;
                    ParameterInfo[] parameters = method.GetParameters();
                    if (parameters.Length != args.Length)
                        continue;
                    bool match = true;
                    for (int i = 0; i < args.Length && match; i++)
                        match = args[i] == null ? !parameters[i].ParameterType.IsValueType : parameters[i].ParameterType.IsInstanceOfType(args[i]);
                    if (match)
                        return method;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        /// <summary>The listeners stored with the object (the asset loader adds them).</summary>
        internal List<PersistentCall> PersistentCalls { get { return m_PersistentCalls; } }

        /// <summary>Persistent listeners first, then the runtime ones, as Unity does.</summary>
        protected void InvokePersistent(object[] args)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                call.Invoke(args);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call) { mCalls.Add(call); }
        public void RemoveListener(UnityAction call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (UnityAction call in mCalls.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { mCalls.Remove(call); }
        public void RemoveAllListeners() { mCalls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> call in mCalls.ToArray())
                call(arg0);
        }
    }
}
