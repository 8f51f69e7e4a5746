// Stands in for Unity's audio (UnityEngine.AudioSource, AudioClip, AudioListener and
// UnityEngine.Audio mixers): they keep what plays and at what levels; no sound is made. Each clip
// started is also noted (with its volume and mixer group) for the host's "show".
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;

        /// <summary>Seconds; placeholder clips are empty, so they end as soon as they start.</summary>
        public float length { get { return m_Length; } }
    }

    public sealed class AudioListener : Behaviour { }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_SpatialBlend;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;

        [NonSerialized] bool mPlaying;
        [NonSerialized] bool mPaused;
        [NonSerialized] float mPlayedTime;
        [NonSerialized] float mStartTime;

        /// <summary>The clips started since the host last showed them: name, volume and mixer group.</summary>
        internal static readonly List<string> Played = new List<string>();

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>Playing (not paused) until the clip's length has run, or for good when looping.</summary>
        public bool isPlaying
        {
            get
            {
                if (!mPlaying || mPaused || m_Clip == null)
                    return false;
                float played = mPlayedTime + (Time.time - mStartTime) * Math.Abs(m_Pitch);
                return m_Loop || played < m_Clip.length;
            }
        }

        public void Play()
        {
            if (m_Clip != null)
                Played.Add(m_Clip.name + " (volume " + m_Volume.ToString("0.##", CultureInfo.InvariantCulture)
                    + (m_OutputAudioMixerGroup != null ? ", " + m_OutputAudioMixerGroup.name : string.Empty) + ")");
            mPlaying = true;
            mPaused = false;
            mPlayedTime = 0f;
            mStartTime = Time.time;
        }

        public void Stop() { mPlaying = false; mPaused = false; }

        public void Pause()
        {
            if (!mPlaying || mPaused)
                return;
            mPlayedTime += (Time.time - mStartTime) * Math.Abs(m_Pitch);
            mPaused = true;
        }

        public void UnPause()
        {
            if (!mPaused)
                return;
            mPaused = false;
            mStartTime = Time.time;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        [NonSerialized] readonly Dictionary<string, float> mParameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            mParameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) { return mParameters.TryGetValue(name, out value); }

        /// <summary>The snapshot last transitioned to.</summary>
        public AudioMixerSnapshot CurrentSnapshot { get; internal set; }
    }

    public class AudioMixerGroup : Object { }

    public class AudioMixerSnapshot : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;

        /// <summary>Records this snapshot as the mixer's current one.</summary>
        public void TransitionTo(float timeToReach)
        {
            if (m_AudioMixer != null)
                m_AudioMixer.CurrentSnapshot = this;
        }
    }
}
