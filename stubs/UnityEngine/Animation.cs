// Stands in for Unity's animation types (UnityEngine.Animator, AnimatorStateInfo,
// StateMachineBehaviour, AnimationEvent). The Animator keeps its parameter values and the state it
// was told to play; no clip runs, so no state machine callback fires (the events a clip calls on
// its object are stood in for in AnimatorClipEvents.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public sealed class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int mShortNameHash;

        public int shortNameHash { get { return mShortNameHash; } }
    }

    public class AnimationEvent { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public sealed partial class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] float m_Speed = 1f;

        [NonSerialized] readonly List<AnimatorControllerParameter> mParameters = new List<AnimatorControllerParameter>();
        [NonSerialized] readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
        [NonSerialized] readonly Dictionary<int, float> mLayerWeights = new Dictionary<int, float>();
        [NonSerialized] AnimatorStateInfo mState;

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public int parameterCount { get { return mParameters.Count; } }
        public AnimatorControllerParameter GetParameter(int index) { return mParameters[index]; }

        /// <summary>There is no controller to declare parameters: each one exists once it is set.</summary>
        void SetValue(string name, object value)
        {
            if (!mValues.ContainsKey(name))
                mParameters.Add(new AnimatorControllerParameter { name = name, type = mTriggers.Contains(name) ? AnimatorControllerParameterType.Trigger
                    : value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Bool });
            mValues[name] = value;
            OnParameterSet(name, value);
        }

        T GetValue<T>(string name)
        {
            object value;
            return mValues.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }

        public void SetInteger(string name, int value) { SetValue(name, value); }
        public int GetInteger(string name) { return GetValue<int>(name); }
        public void SetBool(string name, bool value) { SetValue(name, value); }
        public bool GetBool(string name) { return GetValue<bool>(name); }

        /// <summary>A trigger stays set until a transition would consume it; none runs here.</summary>
        public void SetTrigger(string name) { mTriggers.Add(name); SetValue(name, true); }

        public void SetLayerWeight(int layerIndex, float weight) { mLayerWeights[layerIndex] = weight; }

        /// <summary>The layers above the base one that are weighted in (their look is showing), in order.</summary>
        internal List<int> ShownLayers()
        {
            List<int> layers = new List<int>();
            foreach (KeyValuePair<int, float> layer in mLayerWeights)
                if (layer.Key > 0 && layer.Value > 0f)
                    layers.Add(layer.Key);
            layers.Sort();
            return layers;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return mState; }

        public void Play(int stateNameHash, int layer, float normalizedTime) { mState.mShortNameHash = stateNameHash; }
    }
}
