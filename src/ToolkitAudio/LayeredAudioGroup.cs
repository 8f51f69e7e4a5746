/*
 * Holds an ordered set of named sounds and forwards play, pause, resume, stop and volume calls for
 * them to the assigned SoundManager by sound name. AddSound appends to two parallel lists, so a
 * sound's index is the same in both. Dispose stops every sound before clearing both lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace ToolkitAudio
{
    public class LayeredAudioGroup
    {
        private const string TAG = "LayeredAudioGroup";

        /// <summary>
        /// Name and SoundManager can only be set from inside this assembly; SoundManager must be
        /// set before any playback method is called.
        /// </summary>
        public string Name
        {
            get;
            internal set;
        }

        public SoundManager SoundManager
        {
            get;
            internal set;
        }

        protected readonly List<SoundInfo> mSoundInfoList = new List<SoundInfo>();

        protected readonly List<AudioMixerGroup> mAudioMixerGroupList = new List<AudioMixerGroup>();

        /// <summary>
        /// Both lists grow together, so index i always pairs a sound with its mixer group.
        /// </summary>
        internal void AddSound(SoundInfo aSoundInfo, AudioMixerGroup aAudioMixerGroup)
        {
            mSoundInfoList.Add(aSoundInfo);
            mAudioMixerGroupList.Add(aAudioMixerGroup);
        }

        /// <summary>
        /// Sounds are stopped before the lists are cleared, because Stop can only reach the sounds
        /// still listed.
        /// </summary>
        internal void Dispose()
        {
            Stop();
            mSoundInfoList.Clear();
            mAudioMixerGroupList.Clear();
        }

        public void Stop()
        {
            for (int i = 0; i < mSoundInfoList.Count; i++)
            {
                SoundManager.Stop(mSoundInfoList[i].name);
            }
        }

        public void Pause()
        {
            for (int i = 0; i < mSoundInfoList.Count; i++)
            {
                SoundManager.Pause(mSoundInfoList[i].name);
            }
        }

        public void Play()
        {
            for (int i = 0; i < mSoundInfoList.Count; i++)
            {
                SoundManager.Play(mSoundInfoList[i].name);
            }
        }

        public void Resume()
        {
            for (int i = 0; i < mSoundInfoList.Count; i++)
            {
                SoundManager.Resume(mSoundInfoList[i].name);
            }
        }

        /// <summary>
        /// An index outside 0 to Count minus 1 is ignored without error; aTime is passed straight
        /// to the SoundManager.
        /// </summary>
        public void SetVolume(int aIndex, float aVolume, float aTime = 0f)
        {
            if (aIndex < 0 || aIndex >= mSoundInfoList.Count)
            {
                return;
            }

            SoundManager.SetVolume(mSoundInfoList[aIndex].name, aVolume, false, aTime);
        }

        /// <summary>
        /// Resolves the name to the first matching index; an unknown name is ignored.
        /// </summary>
        public void SetVolume(string aSoundName, float aVolume, float aTime = 0f)
        {
            int lSoundIndex = GetSoundIndex(aSoundName);

            if (lSoundIndex == -1)
            {
                return;
            }

            SetVolume(lSoundIndex, aVolume, aTime);
        }

        /// <summary>
        /// Linear search returning the first match or -1, so with duplicate names only the first
        /// sound is reached.
        /// </summary>
        int GetSoundIndex(string aSoundName)
        {
            for (int i = 0; i < mSoundInfoList.Count; i++)
            {
                if(mSoundInfoList[i].name == aSoundName)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
