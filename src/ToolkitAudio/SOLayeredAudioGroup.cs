/*
 * Abstract asset describing a layered group as serialized items, each with a name, a clip and a
 * mixer group. After Unity deserializes it, the names and mixer groups are copied into two
 * parallel arrays exposed read-only, with index i in both referring to the same item.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace ToolkitAudio
{
    public abstract class SOLayeredAudioGroup : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField]
        AudioGroupItem[] m_AudioItems;

        string[] mSoundNames;

        /// <summary>
        /// The property returns the cached array itself, so a caller that writes into it changes
        /// what later callers see.
        /// </summary>
        public string[] SoundNames
        {
            get { return mSoundNames; }
        }

        AudioMixerGroup[] mAudioMixerGroups;

        public AudioMixerGroup[] AudioMixerGroups
        {
            get { return mAudioMixerGroups; }
        }

        /// <summary>
        /// Nothing needs to be written back before serialization; the cached arrays are derived
        /// data only.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // Both arrays are rebuilt at the item count on every deserialization; the clip is not
            // copied into either.
            mSoundNames = new string[m_AudioItems.Length];
            mAudioMixerGroups = new AudioMixerGroup[m_AudioItems.Length];

            for (int i = 0; i < m_AudioItems.Length; i++)
            {
                mSoundNames[i] = m_AudioItems[i].m_Name;
                mAudioMixerGroups[i] = m_AudioItems[i].m_MixerGroup;
            }
        }

        [Serializable]
        public class AudioGroupItem
        {
            /// <summary>
            /// Hidden from the Inspector, so this class never sets it.
            /// </summary>
            [HideInInspector]
            public string m_Name;
            public AudioClip m_Clip;
            public AudioMixerGroup m_MixerGroup;
        }
    }
}
