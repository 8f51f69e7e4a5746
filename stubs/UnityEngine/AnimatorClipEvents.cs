// Stands in for the clips of Unity's animator controllers, as far as the app sees them: the events
// (UnityEngine.AnimationEvent) a clip calls on its object once it has played for a while. The
// prefab file lists, for each Animator, the parameter that starts a clip (a trigger, or a bool set
// true) and when the clip calls which method; no clip plays and nothing moves. The values shown by
// the host are the int and bool parameters (triggers left out).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public sealed class AnimatorClipEvent
    {
        /// <summary>The trigger or bool (set true) that starts the clip.</summary>
        public string m_Parameter;
        /// <summary>The method the event calls on the Animator's object.</summary>
        public string m_Function;
        /// <summary>Seconds into the clip.</summary>
        public float m_Time;
    }

    public sealed partial class Animator
    {
        [SerializeField] AnimatorClipEvent[] m_ClipEvents = new AnimatorClipEvent[0];

        [NonSerialized] readonly HashSet<string> mTriggers = new HashSet<string>();

        partial void OnParameterSet(string name, object value);

        partial void OnParameterSet(string name, object value)
        {
            if (!(value is bool) || !(bool)value || !isActiveAndEnabled)
                return;
            foreach (AnimatorClipEvent clipEvent in m_ClipEvents)
                if (clipEvent.m_Parameter == name)
                    CallAt(clipEvent.m_Function, Time.time + clipEvent.m_Time);
        }

        /// <summary>The event fires on the first frame at or after its time, if the Animator still plays then.</summary>
        void CallAt(string function, float time)
        {
            EngineLoop.RunNextFrame(() =>
            {
                if (mDestroyed)
                    return;
                if (Time.time < time)
                    CallAt(function, time);
                else if (isActiveAndEnabled)
                    gameObject.SendMessage(function, null, SendMessageOptions.DontRequireReceiver);
            });
        }

        /// <summary>The int and bool parameters set so far, "name=value", in the order first set.</summary>
        internal List<string> ShownValues()
        {
            List<string> values = new List<string>();
            foreach (AnimatorControllerParameter parameter in mParameters)
            {
                object value = mValues[parameter.name];
                if (!mTriggers.Contains(parameter.name))
                    values.Add(parameter.name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture).ToLowerInvariant());
            }
            return values;
        }
    }
}
