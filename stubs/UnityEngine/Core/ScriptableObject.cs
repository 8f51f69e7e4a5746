// Stands in for Unity's UnityEngine.ScriptableObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.Wake();
            return instance;
        }

        /// <summary>Unity calls Awake and OnEnable when a ScriptableObject is created or loaded.</summary>
        internal void Wake()
        {
            Messages.Send(this, "Awake", typeof(ScriptableObject));
            Messages.Send(this, "OnEnable", typeof(ScriptableObject));
        }
    }
}
